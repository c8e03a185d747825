/*
 * Extends the lite customer record with addresses, contacts, cards, notes, pricing and free
 * fields. The derived properties pick the main entries from these lists. Each getter searches its
 * list again on every read and returns null when the list is null or has no match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixrono.App4Sales.Client.Models.Attributes;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.App4Sales.Client.Models.Interfaces;

namespace Ixrono.App4Sales.Client.Models
{
    public class Customer : CustomerLite, IIdentifier
    {
        /// <summary>
        /// Needs both the DEL type and the main flag. A delivery address that is not flagged main
        /// is ignored, and when several are flagged, the first in list order wins.
        /// </summary>
        public Address Delivery => Addresses?.FirstOrDefault(x => x.AddressType == AddressType.DEL && x.IsMainAddress);
        public Address Visit => Addresses?.FirstOrDefault(x => x.AddressType == AddressType.VIS && x.IsMainAddress);
        public ContactPerson MainContactPerson => ContactPersons?.FirstOrDefault(x => x.IsMainContactPerson);
        /// <summary>
        /// Returns the first card in the list. CreditCards starts as an empty list, so this yields
        /// null until a card is added.
        /// </summary>
        public CreditCardLite CreditCard => CreditCards?.FirstOrDefault();
        public Dictionary<Guid, FreeField> DynamicFields { get; set; } = new Dictionary<Guid, FreeField>();
        public FreeFields FreeFields { get; set; }
        public List<Address> Addresses { get; set; }
        public List<ContactPerson> ContactPersons { get; set; }
        public List<CreditCardLite> CreditCards { get; set; } = new List<CreditCardLite>();
        public List<CustomerNote> CustomerNotes { get; set; }
        public List<ItemClassLite> ItemFilters { get; set; }
        public List<string> OutstandingItems { get; set; }
        [MappingField(Id = "UsesPriceField")]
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
