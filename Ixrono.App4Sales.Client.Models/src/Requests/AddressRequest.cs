/*
 * An address as sent with an order. It uses IsoCode where Address has CountryCode, and it has a
 * string AddressId beside the Guid Id.
 */
using System;

namespace Ixrono.App4Sales.Client.Models.Requests
{
    public class AddressRequest
    {
        public Guid Id { get; set; }
        public string AddressId { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressLine3 { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string IsoCode { get; set; }
        public string PostalCode { get; set; }
        public string State { get; set; }
    }
}
