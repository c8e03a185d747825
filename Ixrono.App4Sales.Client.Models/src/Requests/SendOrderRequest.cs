/*
 * A BaseRequest extended with one ApiOrder in its Order property.
 */
namespace Ixrono.App4Sales.Client.Models.Requests
{
    public class SendOrderRequest : BaseRequest
    {
        public ApiOrder Order { get; set; }
    }
}
