/*
 * The app and device details that every request deriving from it carries.
 */
namespace Ixrono.App4Sales.Client.Models.Requests
{
    public class BaseRequest
    {
        public string AppId { get; set; }
        public string AppVersion { get; set; }
        public string DeviceId { get; set; }
        public string OSVersion { get; set; }
        public string Platform { get; set; }
    }
}
