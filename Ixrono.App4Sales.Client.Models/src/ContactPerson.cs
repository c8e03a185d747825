/*
 * Holds one contact person of a customer, with the main flag that Customer.MainContactPerson
 * searches for.
 */
using System;
using Ixrono.App4Sales.Client.Models.Attributes;

namespace Ixrono.App4Sales.Client.Models
{
    public class ContactPerson
    {
        public Guid Id { get; set; }
        public bool IsMainContactPerson { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string FullName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// Mapped under the id "Phonenumber".
        /// </summary>
        [MappingField(Id = "Phonenumber")]
        public string Phone { get; set; }
    }
}
