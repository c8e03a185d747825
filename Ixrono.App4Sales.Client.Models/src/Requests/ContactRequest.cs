/*
 * A contact person as sent in an order, using PhoneNumber where ContactPerson has Phone.
 */
using System;

namespace Ixrono.App4Sales.Client.Models.Requests
{
    public class ContactRequest
    {
        public Guid Id { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PhoneNumber { get; set; }
    }
}
