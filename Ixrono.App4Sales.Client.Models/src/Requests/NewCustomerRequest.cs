/*
 * A BaseRequest extended with a single Customer object.
 */
namespace Ixrono.App4Sales.Client.Models.Requests
{
    public class NewCustomerRequest : BaseRequest
    {
        public Customer Customer { get; set; }
    }
}
