/*
 * One order line as sent: item, quantity, price, discounts, price source, delivery date and
 * instruction. DiscountFromOriginalPrice and DeliveryDate are nullable, so either can be absent.
 */
using System;

namespace Ixrono.App4Sales.Client.Models.Requests
{
    public class ApiOrderLine
    {
        public DateTime? DeliveryDate { get; set; }
        public OrderItemRequest Item { get; set; }
        public decimal Discount { get; set; }
        public decimal Price { get; set; }
        public decimal Quantity { get; set; }
        public decimal? DiscountFromOriginalPrice { get; set; }
        public int Sequence { get; set; }
        public string Instruction { get; set; }
        public string PriceSource { get; set; }
    }
}
