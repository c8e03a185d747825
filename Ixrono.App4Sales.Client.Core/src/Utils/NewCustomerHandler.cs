using System;
using System.Threading.Tasks;
using Ixrono.App4Sales.Client.Core.Exceptions;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Exceptions;
using Ixrono.MvvmcrossEx.Core.Extensions;

namespace Ixrono.App4Sales.Client.Core.Utils
{
    /// <summary>
    /// Sends the customers created while offline to the back office.
    /// </summary>
    public static class NewCustomerHandler
    {
        /// <summary>
        /// In offline mode every customer would fail the same way, so the send stops after one message.
        /// </summary>
        public static async Task SendOfflineCustomersToBackoffice(ICustomerService customerService, IRealTimeDataService realTimeDataService, Action<string> onError)
        {
            try
            {
                foreach (var customer in await customerService.GetOfflineNewCustomers())
                {
                    await Send(customer, customerService, realTimeDataService, onError);
                }
            }
            catch (OfflineModeException)
            {
                onError?.Invoke("OfflineModeEnabled".Translate());
            }
        }

        /// <summary>
        /// Returns the customer code the back office gave, or null when it gave none; the customer
        /// then stays offline and onError is told why.
        /// </summary>
        public static async Task<string> SendOfflineCustomerToBackoffice(Customer customer, ICustomerService customerService, IRealTimeDataService realTimeDataService, Action<string> onError)
        {
            try
            {
                return await Send(customer, customerService, realTimeDataService, onError);
            }
            catch (OfflineModeException)
            {
                onError?.Invoke("OfflineModeEnabled".Translate());
                return null;
            }
        }

        private static async Task<string> Send(Customer customer, ICustomerService customerService, IRealTimeDataService realTimeDataService, Action<string> onError)
        {
            try
            {
                var code = await realTimeDataService.SendNewCustomer(customer);
                if (string.IsNullOrWhiteSpace(code))
                {
                    onError?.Invoke($"{customer.Name}: {"CustomerNotSend".Translate()}");
                    return null;
                }

                await customerService.AddNewCustomerToList(customer, code);
                return code;
            }
            catch (RestException ex)
            {
                onError?.Invoke($"{customer.Name}: {ex.GetErrorMessage()}");
            }
            catch (Exception ex) when (ex is not OfflineModeException)
            {
                onError?.Invoke($"{customer.Name}: {ex.Message}");
            }

            return null;
        }
    }
}
