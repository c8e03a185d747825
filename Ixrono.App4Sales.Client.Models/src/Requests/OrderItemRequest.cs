/*
 * Wraps a single item code, which the constructor sets and which stays writable.
 */
namespace Ixrono.App4Sales.Client.Models.Requests
{
    public class OrderItemRequest
    {
        public OrderItemRequest(string itemCode)
        {
            ItemCode = itemCode;
        }

        public string ItemCode { get; set; }
    }
}
