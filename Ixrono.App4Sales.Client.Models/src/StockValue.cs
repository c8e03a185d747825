/*
 * A single string key with its string value, as listed in ItemStock.
 */
namespace Ixrono.App4Sales.Client.Models
{
    public class StockValue
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
