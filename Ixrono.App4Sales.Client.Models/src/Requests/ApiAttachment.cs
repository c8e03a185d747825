/*
 * One attachment whose Picture is held as a string.
 */
namespace Ixrono.App4Sales.Client.Models.Requests
{
    public class ApiAttachment
    {
        public string Picture { get; set; }
    }
}
