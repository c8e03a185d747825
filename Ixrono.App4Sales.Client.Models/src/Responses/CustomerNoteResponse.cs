/*
 * Carries only a nullable integer Id, which stays null until set.
 */
namespace Ixrono.App4Sales.Client.Models.Responses
{
    public class CustomerNoteResponse
    {
        public int? Id { get; set; }
    }
}
