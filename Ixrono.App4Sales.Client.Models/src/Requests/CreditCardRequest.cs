/*
 * Sends full card details with the device details from BaseRequest.
 */
namespace Ixrono.App4Sales.Client.Models.Requests
{
    public class CreditCardRequest : BaseRequest
    {
        public CreditCard CreditCard { get; set; }
    }
}
