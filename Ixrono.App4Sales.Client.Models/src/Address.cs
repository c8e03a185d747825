/*
 * Holds one postal address of a customer, typed by AddressType and flagged when it is the main one
 * of its type. ToString joins the three lines, postal code with city, and country, skipping blank
 * parts. Postal code and city are trimmed together, so one missing value leaves no stray space,
 * and when both are missing that part drops out.
 */
using System.Linq;
using System;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.App4Sales.Client.Models.Attributes;

namespace Ixrono.App4Sales.Client.Models
{
    public class Address
    {
        public AddressType AddressType { get; set; }
        public Guid Id { get; set; }
        public bool IsMainAddress { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressLine3 { get; set; }
        public string BackofficeId { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        /// <summary>
        /// The attribute gives this property the mapping id "Iso2"; PostalCode is mapped the same
        /// way as "PostCode".
        /// </summary>
        [MappingField(Id = "Iso2")]
        public string CountryCode { get; set; }
        [MappingField(Id = "PostCode")]
        public string PostalCode { get; set; }
        public string State { get; set; }

        /// <summary>The address as one line, as the order shows it: e.g. "Kaai 9, 8400 Oostende, Belgium".</summary>
        public override string ToString() => string.Join(", ", new[] { AddressLine1, AddressLine2, AddressLine3, $"{PostalCode} {City}".Trim(), Country }
            .Where(x => !string.IsNullOrWhiteSpace(x)));
    }
}
