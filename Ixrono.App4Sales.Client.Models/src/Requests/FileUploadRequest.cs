/*
 * Files keyed by string, with device id and OS version; this class does not derive from
 * BaseRequest.
 */
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Models.Requests
{
    public class FileUploadRequest
    {
        public Dictionary<string, string> Files { get; set; }
        public string DeviceId { get; set; }
        public string OSVersion { get; set; }
    }
}
