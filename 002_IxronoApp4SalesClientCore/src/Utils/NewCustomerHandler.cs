using System;
using System.Threading.Tasks;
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
        public static async Task SendOfflineCustomersToBackoffice(ICustomerService customerService, IRealTimeDataService realTimeDataService, Action<string> onError)
        {
            foreach (var customer in await customerService.GetOfflineNewCustomers())
            {
                await SendOfflineCustomerToBackoffice(customer, customerService, realTimeDataService, onError);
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
            catch (Exception ex)
            {
                onError?.Invoke($"{customer.Name}: {ex.Message}");
            }

            return null;
        }
    }
}
