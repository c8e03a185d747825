/*
 * Asks for stock of the listed item codes, with an optional delivery date and order type id and a
 * Warehouse string.
 */
using System;
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Models.Requests
{
    public class GetStockForItemsRequest : BaseRequest
    {
        public DateTime? DeliveryDate { get; set; }
        public List<string> ItemCodes { get; set; }
        public int? OrderTypeId { get; set; }
        public string Warehouse { get; set; }
    }
}
