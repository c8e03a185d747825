/*
 * An item's delivery and stock data, keyed by ItemCode, using the same property names as on Item
 * so the values match field for field.
 */
using System;
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Models
{
    public class ItemBasicInfo
    {
        public DateTime? NextDelivery { get; set; }
        public DateTime? SysModified { get; set; }
        public List<StockValue> StockValues { get; set; }
        public decimal? LastAvailableStock { get; set; }
        public int? StockIndicator { get; set; }
        public string ItemCode { get; set; }
    }
}
