namespace Ixrono.App4Sales.Client.Models
{
    /// <summary>
    /// The price of an item on one price list; PriceList null is the item's general price.
    /// </summary>
    public class ItemPrice
    {
        public decimal Price { get; set; }
        public decimal PriceExcl { get; set; }
        public int? PriceList { get; set; }
    }
}
