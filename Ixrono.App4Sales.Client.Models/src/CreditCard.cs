/*
 * Full card details, with validity held as separate month and year integers rather than
 * CreditCardLite's single string.
 */
namespace Ixrono.App4Sales.Client.Models
{
    public class CreditCard
    {
        public int ValidityMonth { get; set; }
        public int ValidityYear { get; set; }
        public string CustomerCode { get; set; }
        public string Cvc { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
    }
}
