/*
 * One row of a command's Source list: an optional date, amount, quantity and offline source id, a
 * string-to-string parameter map, and text fields for name, descriptions, command and command
 * type. The nullable value types stay null when a row leaves them out.
 */
using System;
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Models.Responses
{
    public class CommandEntity
    {
        public DateTime? Date { get; set; }
        public Dictionary<string, string> CommandParameters { get; set; }
        public Guid? OfflineSourceId { get; set; }
        public decimal? Amount { get; set; }
        public decimal? Quantity { get; set; }
        public string AlternativeDescription { get; set; }
        public string Command { get; set; }
        public string CommandType { get; set; }
        public string Currency { get; set; }
        public string Description { get; set; }
        public string LowerDescription { get; set; }
        public string Name { get; set; }
    }
}
