/*
 * A short card record: the number and the validity as one string.
 */
namespace Ixrono.App4Sales.Client.Models
{
    public class CreditCardLite
    {
        public string Number { get; set; }
        public string Validity { get; set; }
    }
}
