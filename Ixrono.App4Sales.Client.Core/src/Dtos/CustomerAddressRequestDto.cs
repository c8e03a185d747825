/*
 * Builds a CustomerAddressRequest for a customer code from an Address. It copies only the first
 * address line together with city, country, country code, state and postal code, so the other
 * address lines are not carried over.
 */
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Requests;

namespace Ixrono.App4Sales.Client.Core.Dtos
{
    public static class CustomerAddressRequestDto
    {
        public static CustomerAddressRequest ConvertToRequest(string customerCode, Address address)
        {
            return new CustomerAddressRequest
            {
                CustomerCode = customerCode,
                AddressLine = address.AddressLine1,
                City = address.City,
                Country = address.Country,
                CountryCode = address.CountryCode,
                State = address.State,
                PostalCode = address.PostalCode
            };
        }
    }
}
