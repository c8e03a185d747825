/*
 * The whole result of a command: totals, parameter and field maps, a FlexibleLayout, attachments,
 * actions, a Source list of CommandEntity rows, order headers, and a message and title. Every list
 * and map is null until it is set.
 */
using System.Collections.Generic;
using Ixrono.App4Sales.Client.Models.Enums;

namespace Ixrono.App4Sales.Client.Models.Responses
{
    public class CommandResponse
    {
        public CommandTotals Totals { get; set; }
        public Dictionary<string, string> CommandParameters { get; set; }
        public Dictionary<string, string> Fields { get; set; }
        public FlexibleLayout Layout { get; set; }
        public List<Attachment> Attachments { get; set; }
        public List<CommandAction> Actions { get; set; }
        public List<CommandEntity> Source { get; set; }
        public List<OrderHeader> Headers { get; set; }
        public string Message { get; set; }
        public string Title { get; set; }
    }
}
