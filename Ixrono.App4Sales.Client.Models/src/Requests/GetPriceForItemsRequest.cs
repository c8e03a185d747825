/*
 * Asks for a customer's item prices at given quantities; the order date and order type id may be
 * left null.
 */
using System;
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Models.Requests
{
    public class GetPriceForItemsRequest : BaseRequest
    {
        public DateTime? OrderDate { get; set; }
        public List<ItemPriceRequest> PriceRequests { get; set; }
        public int? OrderTypeId { get; set; }
        public string CustomerCode { get; set; }
    }
}
