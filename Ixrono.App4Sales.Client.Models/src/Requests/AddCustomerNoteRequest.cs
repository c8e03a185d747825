/*
 * Sends one customer note along with the device details from BaseRequest.
 */
namespace Ixrono.App4Sales.Client.Models.Requests
{
    public class AddCustomerNoteRequest : BaseRequest
    {
        public CustomerNote CustomerNote { get; set; }
    }
}
