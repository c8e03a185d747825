/*
 * One item code with the quantity its price is asked for.
 */
namespace Ixrono.App4Sales.Client.Models.Requests
{
    public class ItemPriceRequest
    {
        public decimal Quantity { get; set; }
        public string ItemCode { get; set; }
    }
}
