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
    }
}
