/*
 * A cost and a minimum franco amount, both decimals, for one country code.
 */
namespace Ixrono.App4Sales.Client.Models
{
    public class ShippingCosts
    {
        public decimal Cost { get; set; }
        public decimal MinimumFranco { get; set; }
        public string CountryCode { get; set; }
    }
}
