/*
 * Customer data operations: loading and storing customers, looking them up by GUID, code or index,
 * and dashboard URLs. It also covers customer notes and new customers, each kept offline with
 * matching count and list queries, plus business cards, credit cards, visit locations and a nearby
 * search. Most write operations return a Task<bool>, while AddVisitLocation returns nothing.
 */
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixrono.App4Sales.Client.Core.Interfaces
{
    public interface ICustomerService
    {
        /// <summary>
        /// Returns the lighter CustomerLite records, while GetCustomersFull returns complete
        /// Customer objects.
        /// </summary>
        Task<List<CustomerLite>> LoadCustomersAsync();
        Task<Customer> GetCustomerByGuid(Guid customerGuid);
        Task<Customer> GetCustomerByCode(string customerCode);
        Task<Customer> GetCustomerByIndex(int index, Guid customerGuid);
        Task<bool> StoreCustomers(List<Customer> customers);
        string GetDashboardUrl(string customerCode);
        List<CustomerNoteType> GetCustomerNoteTypes();
        Task<bool> SaveCustomerNoteOfflineAsync(CustomerNote note);
        Task<bool> AddNoteToCustomerAsync(Customer customer, CustomerNote note);
        Task<bool> DeleteCustomerNoteAsync(Guid internalNoteId);
        int GetOfflineCustomerNotesCount();
        Task<List<CustomerNote>> GetOfflineCustomerNotesAsync();
        List<NewCustomerGroup> GetNewCustomerGroups();
        Task<bool> SaveNewCustomerOffline(Customer customer);
        Task<bool> DeleteNewCustomer(Guid customerGuid);
        Task<bool> AddNewCustomerToList(Customer customer, string customerCode);
        int GetOfflineNewCustomersCount();
        Task<List<Customer>> GetOfflineNewCustomers();
        Task<bool> StoreBusinessCardAsync(string picture);
        string GetBusinessCardPath();
        Task<bool> StoreCreditCardAtCustomer(Customer customer, CreditCardLite creditCard);
        void AddVisitLocation(string addressLine, GeoLocation location);
        /// <summary>
        /// Filters a list the caller passes in by latitude, longitude and a distance instead of
        /// loading customers itself.
        /// </summary>
        Task<List<CustomerLite>> SearchNearbyCustomer(List<CustomerLite> customers, float latitude, float longitude, int distance);
        Task<List<Customer>> GetCustomersFull();
    }
}
