/*
 * A price list with id, code, currency and description. Selectable is a separate flag, and
 * ToString returns the Description for display.
 */
using Ixrono.App4Sales.Client.Models.Interfaces;

namespace Ixrono.App4Sales.Client.Models
{
    public class PriceList : IIdentifier
    {
        public bool Selectable { get; set; }
        public int Id { get; set; }
        public string Code { get; set; }
        public string Currency { get; set; }
        public string Description { get; set; }
        public string UniqueId { get; set; }

        /// <summary>How a list shows it.</summary>
        public override string ToString() => Description;
    }
}
