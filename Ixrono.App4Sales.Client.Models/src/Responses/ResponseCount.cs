/*
 * Carries only a nullable integer Count, which stays null until set.
 */
namespace Ixrono.App4Sales.Client.Models.Responses
{
    public class ResponseCount
    {
        public int? Count { get; set; }
    }
}
