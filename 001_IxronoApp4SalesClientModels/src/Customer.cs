using System;
using System.Collections.Generic;
using Ixrono.App4Sales.Client.Models.Interfaces;

namespace Ixrono.App4Sales.Client.Models
{
    public class Customer : CustomerLite, IIdentifier
    {
        public Address Delivery { get; set; }
        public Address Visit { get; set; }
        public ContactPerson MainContactPerson { get; set; }
        public CreditCardLite CreditCard { get; set; }
        public Dictionary<Guid, FreeField> DynamicFields { get; set; }
        public FreeFields FreeFields { get; set; }
        public List<Address> Addresses { get; set; }
        public List<ContactPerson> ContactPersons { get; set; }
        public List<CreditCardLite> CreditCards { get; set; }
        public List<CustomerNote> CustomerNotes { get; set; }
        public List<ItemClassLite> ItemFilters { get; set; }
        public List<string> OutstandingItems { get; set; }
        public PriceList PriceList { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsGeoLocationUpdated { get; set; }
        public bool VatLiable { get; set; }
        public decimal Discount { get; set; }
        public string CountryCode { get; set; }
        public string Initials { get; set; }
        public string LanguageCode { get; set; }
        public string UniqueId { get; set; }
    }
}
