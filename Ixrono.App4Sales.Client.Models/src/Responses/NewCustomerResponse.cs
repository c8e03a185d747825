/*
 * Carries only the string CustomerCode, which is null until set.
 */
namespace Ixrono.App4Sales.Client.Models.Responses
{
    public class NewCustomerResponse
    {
        public string CustomerCode { get; set; }
    }
}
