/*
 * An address for the customer with the given code, held as one AddressLine rather than three, plus
 * city, postal code, state and country.
 */
namespace Ixrono.App4Sales.Client.Models.Requests
{
    public class CustomerAddressRequest : BaseRequest
    {
        public string AddressLine { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string CountryCode { get; set; }
        public string CustomerCode { get; set; }
        public string PostalCode { get; set; }
        public string State { get; set; }
    }
}
