/*
 * An order with its customer, lines, column headers such as Constants.DefaultOrderHeaders,
 * documents, currency symbol and number. SubTotal, Total and Vat are nullable, so each may be
 * absent.
 */
using System;
using System.Collections.Generic;
using Ixrono.App4Sales.Client.Models.Interfaces;

namespace Ixrono.App4Sales.Client.Models
{
    public class OrderEntity
    {
        public Guid CustomerGuid { get; set; }
        public List<Attachment> Documents { get; set; }
        public List<IOrderLine> OrderLines { get; set; }
        public List<OrderHeader> Headers { get; set; }
        public decimal? SubTotal { get; set; }
        public decimal? Total { get; set; }
        public decimal? Vat { get; set; }
        public string CurrencySymbol { get; set; }
        public string OrderNumber { get; set; }
    }
}
