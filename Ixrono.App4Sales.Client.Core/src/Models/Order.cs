/*
 * Order header with its lines, delivery and contact data, remarks and signature, and the
 * constructors give each order fresh StorageId and OrderGuid values. Amounts are derived on demand
 * from the lines and shipping costs and carry JsonIgnore, so they are recalculated rather than
 * stored.
 */
namespace Ixrono.App4Sales.Client.Core.Models
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using Newtonsoft.Json;
    using Ixrono.App4Sales.Client.Models;

    public class Order
    {
        public Order()
        {
            StorageId = Guid.NewGuid();
            OrderGuid = Guid.NewGuid();
            OrderLines = new List<OrderLine>();
        }

        public Order(OrderType orderType)
            : this()
        {
            OrderType = orderType;
        }

        public List<OrderLine> OrderLines { get; set; } = new List<OrderLine>();

        public string CurrencySymbol { get; set; }

        public DateTime? Created { get; set; }

        public DateTime? OrderDate { get; set; }

        public string OrderNumber { get; set; }

        public Guid StorageId { get; set; }

        public Guid OrderGuid { get; set; }

        public OrderType OrderType { get; set; }

        public ShippingCosts ShippingCosts { get; set; }

        public Address DeliveryAddress { get; set; }

        public DateTime LastTimeSaved { get; set; }

        public decimal? OrderDiscount { get; set; }

        public string Notes { get; set; }

        public string Remark1 { get; set; }

        public string Remark2 { get; set; }

        public string Remark3 { get; set; }

        public string YourReference { get; set; }

        public string SignatureBase64 { get; set; }

        public PointF[] SignatureDrawingPoints { get; set; }

        public List<Attachment> Attachments { get; set; }

        public DateTime SignatureTime { get; set; }

        public ContactPerson ContactPerson { get; set; }

        [JsonIgnore]
        public bool NewSignatureRequired { get; set; }
                
        /// <summary>
        /// Net amount without VAT or shipping, so lines of 10×3 and 5×2 give 40.
        /// </summary>
        [JsonIgnore]
        public decimal SubTotal => OrderLines.Sum(x => x.Price * x.Quantity);

        /// <summary>
        /// Everything in Total beyond the net lines and net shipping, so it includes the VAT on
        /// shipping.
        /// </summary>
        [JsonIgnore]
        public decimal Vat => Total - SubTotal - (ShippingCosts != null && ShippingCosts.MinimumFranco > SubTotal ? ShippingCosts.Cost : 0);

        [JsonIgnore]
        public decimal Total
        {
            get
            {
                decimal total;
                // VAT liability comes from the first line's customer, and no lines or no customer
                // means VAT is applied.
                var customer = OrderLines.FirstOrDefault()?.Customer;
                if (customer == null || customer.VatLiable)
                {
                    // A missing VatPercentage counts as 0, so 40 at 21% gives 48.4.
                    total = OrderLines.Sum(x => x.Price * x.Quantity * (100 + x.Item.VatPercentage.GetValueOrDefault()) / 100);
                }
                else
                {
                    total = OrderLines.Sum(x => x.Price * x.Quantity);
                }

                // Shipping is charged only while the subtotal is below MinimumFranco, for example
                // 40 against 100.
                if (ShippingCosts != null && ShippingCosts.MinimumFranco > SubTotal)
                {
                    total += ShippingCosts.Cost;
                    // Shipping uses the lowest VAT rate among lines with an item, and a null rate
                    // sorts first and yields 0.
                    var vat = OrderLines?.Where(x => x.Item != null).OrderBy(x => x.Item.VatPercentage).FirstOrDefault()?.Item.VatPercentage;
                    var vatAmount = customer == null || customer.VatLiable ? vat ?? 0 : 0;
                    // This is only the VAT part of shipping: 10 × 121 / 100 − 10 = 2.1, so Total
                    // is 48.4 + 10 + 2.1 = 60.5.
                    var shippingCost = ShippingCosts.Cost * (100 + vatAmount) / 100 - ShippingCosts.Cost;
                    total += shippingCost;
                }

                return total;
            }
        }

        [JsonIgnore]
        public string ErrorMessage { get; set; }

        public override string ToString()
        {
            return $"{OrderType?.Name} | {Total}";
        }
    }
}
