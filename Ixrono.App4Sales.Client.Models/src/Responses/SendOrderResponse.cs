/*
 * Carries only the order number, kept as a string.
 */
namespace Ixrono.App4Sales.Client.Models.Responses
{
    public class SendOrderResponse
    {
        public string OrderNumber { get; set; }
    }
}
