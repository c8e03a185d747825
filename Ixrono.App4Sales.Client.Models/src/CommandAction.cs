/*
 * Describes a command with its type and string parameters; it is displayable, and its Name is
 * simply its Description.
 */
using System.Collections.Generic;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.App4Sales.Client.Models.Interfaces;

namespace Ixrono.App4Sales.Client.Models
{
    public class CommandAction : IDisplayable
    {
        public Dictionary<string, string> CommandParameters { get; set; }
        public string Command { get; set; }
        public string CommandType { get; set; }
        public string Description { get; set; }
        public CommandPredefinedType PredefinedType { get; set; }
        /// <summary>
        /// A read-only alias, so it always follows any change to Description.
        /// </summary>
        public string Name => Description;
    }
}
