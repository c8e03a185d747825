using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Models
{
    public class OrderType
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
