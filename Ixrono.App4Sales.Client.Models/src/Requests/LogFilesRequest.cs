/*
 * Request body with lists of Log entries keyed by string, plus the device id and OS version.
 */
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Models.Requests
{
    public class LogFilesRequest
    {
        public Dictionary<string, List<Log>> LogFiles { get; set; }
        public string DeviceId { get; set; }
        public string OsVersion { get; set; }
    }
}
