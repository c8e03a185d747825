/*
 * An item code with an optional price that is null when none is given.
 */
namespace Ixrono.App4Sales.Client.Models.Responses
{
    public class RealTimeItemPrice
    {
        public decimal? Price { get; set; }
        public string ItemCode { get; set; }
    }
}
