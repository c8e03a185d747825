/*
 * Runs a named command with its type and string parameters, the same fields a CommandAction holds.
 */
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Models.Requests
{
    public class CommandRequest : BaseRequest
    {
        public Dictionary<string, string> Parameters { get; set; }
        public string Command { get; set; }
        public string CommandType { get; set; }
    }
}
