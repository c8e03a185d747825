using System.Collections.Generic;

using Ixrono.App4Sales.Client.Models.Interfaces;

namespace Ixrono.App4Sales.Client.Models
{
    public class OrderType : IDisplayable
    {
        public List<ItemClassLite> ItemFilters { get; set; }
        public List<OrderHeader> OrderHeaders { get; set; }
        public bool App4Customers { get; set; }
        public bool OnRelationCard { get; set; }
        public int? Id { get; set; }
        public int? PriceList { get; set; }
        public string Name { get; set; }
        public int Sequence { get; set; }

        /// <summary>
        /// Two order types with the same Id are the same order type, however often they are read from storage.
        /// </summary>
        public override bool Equals(object obj) => obj is OrderType other && other.Id == Id;

        public override int GetHashCode() => Id.GetHashCode();
    }
}
