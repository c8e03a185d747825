/*
 * Lists new customers held only on the device and lets the user open, delete or send them to the
 * back office, one at a time or all at once. Init loads them from the customer service and wraps
 * each one in a child view model whose send action calls SendOfflineCustomer for that customer.
 * Deleting and sending run only after the user confirms in a dialog, and each then reloads the
 * list through Init so the count in the title follows.
 */
using System;
using System.Linq;
using Ixrono.App4Sales.Client.Models;
using System.Collections.Generic;
using Acr.UserDialogs;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Utils;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.MvvmcrossEx.Core.Exceptions;
using Ixrono.MvvmcrossEx.Core.Extensions;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class OfflineNewCustomersViewModel : A4SViewModelBase
    {
        readonly ICustomerService _customerService;

        public OfflineNewCustomersViewModel(ICustomerService customerService)
        {
            _customerService = customerService;
            SendButtonEnabled = true;
        }


        List<ChildViewModels.OfflineCustomerViewModel> _offlineCustomers;

        public List<ChildViewModels.OfflineCustomerViewModel> OfflineCustomers
        {
            get => _offlineCustomers;
            // The title includes the count, so it is re-raised whenever the list is replaced.
            set { SetProperty(() => OfflineCustomers, ref _offlineCustomers, value); RaisePropertyChanged(() => Title); }
        }

        /// <summary>
        /// Before Init finishes the list is null, so the title ends in " - " with no number. With
        /// three customers it reads the translated label followed by " - 3".
        /// </summary>
        public override string Title => "OfflineCustomers".Translate() + " - " + OfflineCustomers?.Count;

        public async System.Threading.Tasks.Task Init()
        {
            var customers = await _customerService.GetOfflineNewCustomers();
            // Each lambda captures its own customer x, so the send action on a row sends that
            // row's customer.
            OfflineCustomers = customers.Select(x => new ChildViewModels.OfflineCustomerViewModel(x,
                () => { SendOfflineCustomer(x); })).ToList();
        }

        public async System.Threading.Tasks.Task CustomerSelected(
            ChildViewModels.OfflineCustomerViewModel offlineCustomerViewModel)
        {
            await ShowViewModel<CustomerDetailsViewModel, Customer>(offlineCustomerViewModel.Customer);
        }

        public void DeleteCustomer(ChildViewModels.OfflineCustomerViewModel offlineCustomerViewModel)
        {
            ShowConfirmDialog("DeleteCustomer".Translate(), null,
                async (obj) =>
                {
                    if (obj)
                    {
                        // The customer is deleted by CustomerGuid, and then the whole list is
                        // reloaded instead of one row being removed locally.
                        await _customerService.DeleteNewCustomer(offlineCustomerViewModel.Customer.CustomerGuid);
                        await Init();
                    }
                });
        }

        public void SendOfflineCustomer(Customer customer)
        {
            ShowConfirmDialog("SendOfflineChangedCustomer".Translate(), null, async(obj) =>
            {
                if (obj)
                {
                    // The loading dialog covers the send and is disposed when this block exits.
                    // Send errors reach the user through ShowError by way of the callback.
                    using (ShowLoadingDialog())
                    {
                        var bsiNumber = await NewCustomerHandler.SendOfflineCustomerToBackoffice(customer,
                            _customerService,
                            RealTimeDataService, (message) => { ShowError(message); });

                        // The result dialog shows the customer name with the number returned by
                        // the send. The list is reloaded only when the user dismisses that dialog.
                        ShowInfoConfirm(customer.Name + " - " + bsiNumber,"NewCustomer".Translate(),
                            async () => { await Init(); });
                    }
                }
            });
        }

        public override async System.Threading.Tasks.Task Send()
        {
            ShowConfirmDialog("SendOfflineChangedCustomers".Translate(), null, async(obj) =>
            {
                if (obj)
                {
                    using (ShowLoadingDialog())
                    {
                        await NewCustomerHandler.SendOfflineCustomersToBackoffice(_customerService,
                            RealTimeDataService, (message) => { ShowError(message); });

                        // The list is reloaded so it shows what the service holds after the batch
                        // send.
                        await Init();
                    }
                }
            });
        }
    }

}
