/*
 * Keeps customer data in local storage through StorageService, in three forms: a lite list used
 * for lookup and search, full customers written as batch files named by a batch index, and
 * offline-created customers and notes kept as single files named by guid. A lookup goes from the
 * lite list to the entry's Index, then checks the cache, the offline file and finally the batch
 * file. StoreCustomers stamps every customer with its batch index before writing, and later
 * lookups and RefreshCustomerList rely on that Index to open the right batch. Edits go through
 * RefreshCustomerList, which rewrites the lite list and the batch and then evicts the cached copy.
 */
using Acr.UserDialogs;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Core.Services.Storage;
using Ixrono.App4Sales.Client.Core.Utils;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Models;
using Ixrono.Plugin.Ocr.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ixrono.App4Sales.Client.Core.Services
{
    /// <summary>
    /// StorageService, BatchSize and LargeBatchSize are not declared here, so they come from
    /// StorageBase.
    /// </summary>
    public class CustomerService : StorageBase, ICustomerService
    {
        private static readonly Logger Log = new Logger(typeof(CustomerService));

        public OcrAnalysisResult OcrAnalysisResult { get; set; }
        public Customer SelectedCustomer { get; set; }

        /// <summary>
        /// Stays null until the first AddVisitLocation call creates it.
        /// </summary>
        public Dictionary<string, GeoLocation> VisitLocations { get; set; }

        public async Task<List<CustomerLite>> LoadCustomersAsync()
        {
            return await StorageService.GetBatchAsync<CustomerLite>(Folder.CustomersLite);
        }

        public async Task<List<Customer>> GetCustomersFull()
        {
            return await StorageService.GetBatchAsync<Customer>(Folder.Customers);
        }

        /// <summary>
        /// Returns null when the lite list has no entry with this guid, or when no lite list can be
        /// loaded.
        /// </summary>
        public async Task<Customer> GetCustomerByGuid(Guid customerGuid)
        {
            var customers = await LoadCustomersAsync();

            var lite = customers?.FirstOrDefault(x => x.CustomerGuid == customerGuid);
            if (lite == null)
                return null;

            return await GetCustomerByIndex(lite.Index, lite.CustomerGuid);
        }

        public async Task<Customer> GetCustomerByCode(string code)
        {
            var customers = await LoadCustomersAsync();

            var lite = customers?.FirstOrDefault(x => x.Code == code);
            if (lite == null)
                return null;

            return await GetCustomerByIndex(lite.Index, lite.CustomerGuid);
        }

        /// <summary>
        /// The cache is checked first, then an offline copy, then the batch file at index. An
        /// offline copy wins over the batch copy, so edits not yet sent are the ones returned. Only
        /// a customer read from a batch file is put in the cache.
        /// </summary>
        public async Task<Customer> GetCustomerByIndex(int index, Guid customerGuid)
        {
            Customer customer = StorageService.GetFromCache<Customer>(customerGuid.ToString());
            if (customer != null)
                return customer;

            customer = await StorageService.GetObjectAsync<Customer>(Folder.OfflineNewCustomers, customerGuid.ToString(), false);
            if (customer != null && customer.CustomerGuid != Guid.Empty)
            {
                Log.Info(($"Found an offline created/updated customer with customerGuid {customerGuid}, name is {customer.Name}"));
                return customer;
            }

            var customers = await StorageService.GetObjectAsync<List<Customer>>(Folder.Customers, index.ToString(), false);
            customer = customers.FirstOrDefault(x => x.CustomerGuid == customerGuid);

            // A batch entry with an empty guid or a blank Code is treated as not found.
            if (customer == null || customer.CustomerGuid == Guid.Empty || string.IsNullOrWhiteSpace(customer.Code))
            {
                return null;
            }

            StorageService.UpdateCache(customer.CustomerGuid.ToString(), customer);

            return customer;
        }

        public async Task<bool> StoreCustomers(List<Customer> customers)
        {
            try
            {
                // For example, with 250 customers and a BatchSize of 100, items 0 to 99 get Index
                // 0, items 100 to 199 get Index 1 and items 200 to 249 get Index 2. The loop stops
                // when 300 is no longer less than 250. An empty list gets no indexes.
                var currentIndex = 0;
                while (customers.Count > currentIndex * BatchSize)
                {
                    //Set the index of the Customers == match the index in the storage because json structure.
                    customers.Skip(currentIndex * BatchSize).Take(BatchSize).ToList().ForEach(x => x.Index = currentIndex);
                    currentIndex += 1;
                }

                // The lite list is written only after the full batches are stored. A failure or an
                // exception is logged and the method returns false.
                if (await StorageService.StoreBatchAsync(customers, Folder.Customers, BatchSize))
                {
                    return await StoreCustomersLite(customers.Select(x => x.ConvertToLite()).ToList());
                }
            }
            catch (Exception e)
            {
                Log.Error($"Could not save the customers- From {customers?.FirstOrDefault()?.CustomerGuid} To {customers?.LastOrDefault()?.CustomerGuid}", e);
            }

            return false;
        }

        private async Task<bool> StoreCustomersLite(List<CustomerLite> customers)
        {
            // The lite list is cached under the type name before it is written, so readers of the
            // cache see it even if the write fails.
            StorageService.UpdateCache(typeof(CustomerLite).Name, customers);
            return await StorageService.StoreBatchAsync(customers, Folder.CustomersLite, LargeBatchSize);
        }

        public string GetDashboardUrl(string uniqueKey)
        {
            return StorageService.GetFilePath(Folder.CustomersDashboards, uniqueKey, ".pdf");
        }

        public List<CustomerNoteType> GetCustomerNoteTypes()
        {
            return StorageService.GetList<CustomerNoteType>();
        }

        public async Task<bool> SaveCustomerNoteOfflineAsync(CustomerNote note)
        {
            // An id is given only when the note has none, so saving the same note again overwrites
            // its file instead of adding a second one.
            note.InternalNoteId = note.InternalNoteId ?? Guid.NewGuid();
            return await StorageService.StoreObjectAsync(note, Folder.OfflineCustomerNotes, note.InternalNoteId.Value.ToString(), false);
        }

        public async Task<bool> DeleteCustomerNoteAsync(Guid internalNoteId)
        {
            return await StorageService.DeleteFileAsync(Folder.OfflineCustomerNotes, internalNoteId.ToString());
        }

        public async Task<bool> AddNoteToCustomerAsync(Customer customer, CustomerNote note)
        {
            if (customer.CustomerNotes == null)
            {
                customer.CustomerNotes = new List<CustomerNote>();
            }
            // Any note with the same InternalNoteId is replaced. When there is no match, Remove
            // gets null and removes nothing.
            customer.CustomerNotes.Remove(customer.CustomerNotes.FirstOrDefault(x => x.InternalNoteId == note.InternalNoteId));
            customer.CustomerNotes.Add(note);
            // The whole customer is saved under its guid in the Customers folder.
            return await StorageService.StoreObjectAsync(customer, Folder.Customers, customer.CustomerGuid.ToString(), false);
        }

        public int GetOfflineCustomerNotesCount()
        {
            // Returns 0 when the directory listing comes back null.
            return StorageService.GetFileListFromDirectory(Folder.OfflineCustomerNotes)?.Count() ?? 0;
        }

        public async Task<List<CustomerNote>> GetOfflineCustomerNotesAsync()
        {
            return await StorageService.GetFilesFromDirectoryAsync<CustomerNote>(Folder.OfflineCustomerNotes);
        }

        public List<NewCustomerGroup> GetNewCustomerGroups()
        {
            // Groups are returned sorted by Sequence.
            return StorageService.GetList<NewCustomerGroup>().OrderBy(x => x.Sequence).ToList()?.Clone();
        }

        public async Task<bool> SaveNewCustomerOffline(Customer customer)
        {
            // The guid is set first because it names the offline file and is the key used in the
            // lists.
            if (customer.CustomerGuid == Guid.Empty)
                customer.CustomerGuid = Guid.NewGuid();

            // This object might not have been sent to the API so remove it from the regular customer lists.
            await RefreshCustomerList(customer, true);

            return await StorageService.StoreObjectAsync(customer, Folder.OfflineNewCustomers, customer.CustomerGuid.ToString(), false);
        }

        public async Task<bool> DeleteNewCustomer(Guid customerGuid)
        {
            // The lists are refreshed only when the offline file was deleted. After that,
            // GetCustomerByGuid can return only a cached or batch copy, and that copy is kept in
            // the lists. Otherwise a bare customer with this guid is used only to remove the
            // guid's entries. The method returns true once the file is gone, whatever the refresh
            // does.
            var delete = await StorageService.DeleteFileAsync(Folder.OfflineNewCustomers, customerGuid.ToString());
            if (delete)
            {
                var customer = await GetCustomerByGuid(customerGuid);
                if (customer != null)
                {
                    await RefreshCustomerList(customer);
                }
                else
                {
                    await RefreshCustomerList(new Customer { CustomerGuid = customerGuid }, false);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Setting Code before the refresh lets GetCustomerByIndex accept the batch copy, since it
        /// rejects a blank Code. The result is whether the offline file was deleted.
        /// </summary>
        public async Task<bool> AddNewCustomerToList(Customer customer, string customerCode)
        {
            var customerGuid = customer.CustomerGuid.ToString();

            // Update the customer code
            customer.Code = customerCode;
            await RefreshCustomerList(customer);

            return await StorageService.DeleteFileAsync(Folder.OfflineNewCustomers, customerGuid);
        }

        public int GetOfflineNewCustomersCount()
        {
            return StorageService.GetFileListFromDirectory(Folder.OfflineNewCustomers)?.Count() ?? 0;
        }

        public async Task<List<Customer>> GetOfflineNewCustomers()
        {
            return await StorageService.GetFilesFromDirectoryAsync<Customer>(Folder.OfflineNewCustomers);
        }

        /// <summary>
        /// Every lite entry with the customer's guid is removed. When update is true, the customer
        /// itself is added back and the list is re-sorted by Name. The batch file named by
        /// customer.Index is then changed in the same way.
        /// </summary>
        private async Task RefreshCustomerList(Customer customer, bool update = true)
        {
            var customers = await LoadCustomersAsync();
            customers.RemoveAll(x => x.CustomerGuid == customer.CustomerGuid);

            if (update)
            {
                // The full Customer object is stored in the lite list in place of a converted
                // CustomerLite.
                customers.Add(customer);
                customers = customers.OrderBy(x => x.Name).ToList();
            }
            await StoreCustomersLite(customers);

            var customerBatch = await StorageService.GetObjectAsync<List<Customer>>(Folder.Customers, customer.Index.ToString(), false);
            customerBatch.RemoveAll(x => x.CustomerGuid == customer.CustomerGuid);
            if (update)
                customerBatch.Add(customer);
            await StorageService.StoreObjectAsync(customerBatch, Folder.Customers, customer.Index.ToString(), false);

            // We need to clear the cache as we may have just modified this Customer.
            StorageService.RemoveFromCache(customer.CustomerGuid.ToString());
        }

        /// <summary>
        /// Every call writes the same file name, so a new card overwrites the previous one.
        /// Convert.FromBase64String throws FormatException on input that is not valid Base64.
        /// </summary>
        public async Task<bool> StoreBusinessCardAsync(string picture)
        {
            // Raw bytes from the Base64 Serialized string.
            var bitmapBytes = Convert.FromBase64String(picture);
            return await StorageService.StoreFileAsync(Folder.BusinessCard, "BusinessCard", bitmapBytes, ".jpg");
        }

        public string GetBusinessCardPath()
        {
            return StorageService.GetImageUrl(Folder.BusinessCard, "BusinessCard");
        }

        public async Task<bool> StoreCreditCardAtCustomer(Customer customer, CreditCardLite creditCard)
        {
            // The guid is set before the refresh because RefreshCustomerList matches entries by
            // CustomerGuid.
            if (customer.CustomerGuid == Guid.Empty)
                customer.CustomerGuid = Guid.NewGuid();

            customer.CreditCards.Clear(); //We can only handle one credit card for now.
            customer.CreditCards.Add(creditCard);
            await RefreshCustomerList(customer);
            return true;
        }

        public void AddVisitLocation(string addressLine, GeoLocation location)
        {
            if (VisitLocations == null)
                VisitLocations = new Dictionary<string, GeoLocation>();

            // Dictionary.Add throws ArgumentException if this address line was already added.
            VisitLocations.Add(addressLine, location);
        }

        /// <summary>
        /// When customers is null, the stored lite list is searched instead. Customers without both
        /// coordinates are skipped. A customer is kept when its distance is less than or equal to
        /// distance, in whatever unit MapHelper.GetDistanceTo returns.
        /// </summary>
        public async Task<List<CustomerLite>> SearchNearbyCustomer(List<CustomerLite> customers, float latitude, float longitude, int distance)
        {
            if (customers == null)
            {
                customers = await LoadCustomersAsync();
            }

            var filtered = new Dictionary<CustomerLite, double>();
            foreach (CustomerLite customer in customers ?? new List<CustomerLite>())
            {
                if (customer.Latitude != null && customer.Longitude != null)
                {
                    double dist = MapHelper.GetDistanceTo(latitude, longitude, customer.Latitude.Value, customer.Longitude.Value);
                    if (dist <= distance)
                    {
                        filtered.Add(customer, dist);
                    }
                }
            }
            // Results are ordered nearest first by the distance computed above.
            var sorted = filtered.OrderBy(e => e.Value).Select(x => x.Key).ToList();

            return sorted;
        }
    }
}
