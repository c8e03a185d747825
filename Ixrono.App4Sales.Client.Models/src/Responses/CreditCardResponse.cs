/*
 * Pairs a CreditCardLite with an ErrorMessage as two independent settable properties.
 */
namespace Ixrono.App4Sales.Client.Models.Responses
{
    public class CreditCardResponse
    {
        public CreditCardLite CreditCard { get; set; }
        public ErrorMessage ErrorMessage { get; set; }
    }
}
