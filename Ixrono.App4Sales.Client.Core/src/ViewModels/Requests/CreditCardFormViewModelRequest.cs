/*
 * Hands a view model the customer whose credit card form it shows; the customer is set in the
 * constructor and can be replaced later.
 */
using Ixrono.App4Sales.Client.Models;

namespace Ixrono.App4Sales.Client.Core.ViewModels.Requests
{
    public class CreditCardFormViewModelRequest
    {
        public CreditCardFormViewModelRequest(Customer customer)
        {
            Customer = customer;
        }

        public Customer Customer { get; set; }
    }
}
