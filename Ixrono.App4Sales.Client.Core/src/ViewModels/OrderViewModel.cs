/*
 * Drives the order screen: it exposes the current order's customer, delivery address, contact
 * person and money totals from OrderService for binding, and turns button presses into saves,
 * navigation, validation and sending. Most navigation first calls OrderService.SaveChanges(false),
 * either directly or through SaveAndShowViewModel, so pending edits are persisted before the
 * screen changes. OrderService.HasChanges is pointed at RefreshCurrentOrder, which re-raises the
 * computed properties and runs RefreshCommand. Messenger subscriptions are created the first time
 * lock or more-options is opened, and their tokens are kept in fields. Sending either validates
 * and sends the current tab's order after a confirmation, or hands all orders to a progress
 * screen.
 */
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Core.Services;
using Ixrono.App4Sales.Client.Core.Settings;
using Ixrono.App4Sales.Client.Core.ViewModels.Messages;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.MvvmcrossEx.Core.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Plugin.Messenger;
using MenuItem = Ixrono.App4Sales.Client.Core.Models.MenuItem;
using Ixrono.App4Sales.Client.Core.Exceptions;
using OfflineModeException = Ixrono.App4Sales.Client.Core.Exceptions.OfflineModeException;
using RestException = Ixrono.MvvmcrossEx.Core.Exceptions.RestException;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class OrderViewModel : A4SViewModelBase
    {
        private readonly ConnectionSettings _connectionSettings;
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// These tokens are kept for the life of the view model; each is assigned with ??= at its
        /// use site, so repeated button presses subscribe only once.
        /// </summary>
        private MvxSubscriptionToken _lockApp4SalesToken;
        private MvxSubscriptionToken _contactPersonChangedToken;
        private MvxSubscriptionToken _deliveryAddressChangedToken;
        /// <summary>
        /// Set by the view; Sorting invokes it to open the sort pop-up, so it has to be assigned
        /// before Sorting runs.
        /// </summary>
        public Action ShowFilterPopUpFunction;

        public OrderViewModel()
        {
            _connectionSettings = SettingsService.ConnectionSettings;

            _messenger = MvvmCross.Mvx.IoCProvider.Resolve<IMvxMessenger>();

            // Any change reported by OrderService triggers a full refresh that includes
            // RefreshCommand; the assignment replaces whatever handler was set before, so only the
            // most recently constructed OrderViewModel gets the callback.
            OrderService.HasChanges = () => { RefreshCurrentOrder(true); };

            CatalogButtonEnabled = true;
            // The lock and unlock buttons are always opposite, mirroring the stored lock flag;
            // LockUnlock updates them again when a lock message arrives.
            LockButtonEnabled = SettingsService.GeneralSettings.Locked;
            UnlockButtonEnabled = !SettingsService.GeneralSettings.Locked;
            FilterButtonEnabled = true;
            SortChangedCommand = new MvxCommand<SortOption>(SortingOptionSelected);
        }
        /// <summary>
        /// Assigned from outside; every use goes through ?. so a null command is simply skipped.
        /// </summary>
        public IMvxCommand RefreshCommand { get; set; }
        public ObservableCollection<SortOption> _sortingOptions;
        public IMvxCommand SortChangedCommand { get; set; }
        public ObservableCollection<SortOption> SortingOptions
        {
            get
            {
                // Built once, on first read; the option saved for this view model type decides
                // which of the three entries starts selected, and with nothing saved none is.
                // Example: a saved Value of "ItemCode" marks only the second entry as Selected.
                if (_sortingOptions is null)
                {
                    var savedSortType = SortingService.GetSortingOption(GetType());

                    _sortingOptions = new ObservableCollection<SortOption>
                    {
                        new SortOption { Name = "LineNumber".Translate(), Value = "LineNumber", Selected = savedSortType?.Value == "LineNumber" },
                        new SortOption { Name = "ItemCode".Translate(), Value = "ItemCode", Selected = savedSortType?.Value == "ItemCode" },
                        new SortOption { Name = "ItemDescription".Translate(), Value = "ItemDescription", Selected = savedSortType?.Value == "ItemDescription"}
                    };
                }

                return _sortingOptions;
            }
        }
        private OrderTypeViewModel _currentViewModel;
        public OrderTypeViewModel CurrentViewModel
        {
            get => _currentViewModel;
            set => SetProperty(() => CurrentViewModel, ref _currentViewModel, value);
        }

        public OrderSettings OrderSettings => SettingsService.OrderSettings;
        public string CustomerName => OrderService.Customer?.Name;
        /// <summary>
        /// The order's own delivery address wins, and the customer's default is used when the order
        /// has none; ContactPerson below follows the same fallback.
        /// </summary>
        public string DeliveryAddress => OrderService.Order.DeliveryAddress?.ToString() ?? OrderService.Customer?.DeliveryAddress;
        public string ContactPerson => OrderService.Order.ContactPerson?.FullName ?? OrderService.Customer?.ContactFullName;
        public bool IsCustomerSelected => OrderService.Customer != null;
        public bool OrderHasSignature => !String.IsNullOrWhiteSpace(OrderService.Order.SignatureBase64);
        public bool HideContactName => SettingsService.UserSettings.HideContactName;

        /// <summary>
        /// These are fixed to true, so DisableOrderDateAndAnyNotesEnabed reduces to
        /// OrderSettings.DisableOrderDate.
        /// </summary>
        public bool SignatureEnabled => true;
        public bool StoredOrdersVisible => true;
        public bool RemarksEnabled => true;
        public bool NotesEnabled => true;
        public bool YourReferenceEnabled => true;
        public bool AnyNotesEnabled => true;
        public bool DisableOrderDateAndAnyNotesEnabed => OrderSettings.DisableOrderDate && AnyNotesEnabled;

        public int SelectedIndex
        {
            get { return OrderService.Orders.SelectedIndex; }
            // Switching tab changes the service's selected order, then refreshes the bindings
            // without running RefreshCommand.
            set { OrderService.ChangeSelectedIndex(value); RefreshCurrentOrder(false); }
        }

        public DateTime OrderDate
        {
            // With no order, or an order without a date, the current time is shown; the setter
            // does nothing when there is no order.
            get => OrderService.Order?.OrderDate != null ? OrderService.Order.OrderDate.Value : DateTime.Now;
            set { if (OrderService.Order != null) { OrderService.Order.OrderDate = value; } }
        }

        /// <summary>
        /// Recomputed on every read; Vat and Total both read it, so one refresh calculates shipping
        /// several times.
        /// </summary>
        public decimal ShippingCostsValue => OrderService.CalculateShippingCosts(OrderService.Order);
        public string SubTotal => OrderService.Order.SubTotal.ToMoney(OrderService.CurrencySymbol);
        public string Vat => OrderService.CalculateVat(OrderService.Order, OrderService.Customer, ShippingCostsValue).ToMoney(OrderService.CurrencySymbol);
        public string ShippingCosts => ShippingCostsValue.ToMoney(OrderService.CurrencySymbol);

        /// <summary>
        /// With VAT enabled, Total is subtotal + VAT + shipping; otherwise it is subtotal +
        /// shipping. Example: subtotal 100, shipping 10 and VAT 23.10 give 133.10, or 110 without
        /// VAT. TotalPresentationText picks the matching label.
        /// </summary>
        public string Total
        {
            get
            {
                if (OrderSettings.VatEnabled)
                {
                    return (OrderService.Order.SubTotal + OrderService.CalculateVat(OrderService.Order, OrderService.Customer, ShippingCostsValue) + ShippingCostsValue).ToMoney(OrderService.CurrencySymbol);
                }
                return (OrderService.Order.SubTotal + ShippingCostsValue).ToMoney(OrderService.CurrencySymbol);
            }
        }

        public string TotalPresentationText => OrderSettings.VatEnabled ? "Total".Translate() : "TotalExclVat".Translate();

        public async Task ShowCustomerDetails()
        {
            // When no customer is chosen, the details button opens customer selection instead.
            if (OrderService.Customer == null)
            {
                await SelectCustomer();
                return;
            }

            await SaveAndShowViewModel<CustomerDetailsViewModel, Customer>(OrderService.Customer);
        }

        public async Task SelectCustomer()
        {
            await SaveAndShowViewModel<CustomersViewModel>();
        }

        public async Task EditNotes()
        {
            await NavigationService.Navigate<OrderNotesViewModel>();
        }

        public override async Task OnResume()
        {
            await base.OnResume();

            //Because of navigation between the pages the vm is actually the same. So need to update some things manually.
            await RaisePropertyChanged(() => IsCustomerSelected);
            await RaisePropertyChanged(() => DeliveryAddress);
            await RaisePropertyChanged(() => ContactPerson);

            // Prices are reloaded on every resume, subject to the conditions checked in
            // LoadPricesFromBackoffice.
            await LoadPricesFromBackoffice();
        }

        public override async Task OpenOrder()
        {
            // Empty, to make sure this button doesn't do anything
        }

        public override async Task OpenCatalog()
        {
            // Saved first so the catalog works with the current order edits.
            await OrderService.SaveChanges(false);
            await base.OpenCatalog();
        }

        public override async Task LockUnlock()
        {
            // Subscribed on the first lock request only; the handler re-reads the stored lock flag
            // whenever the lock screen reports a change.
            _lockApp4SalesToken ??= _messenger.Subscribe<LockApp4SalesMessage>((message) =>
            {
                LockButtonEnabled = SettingsService.GeneralSettings.Locked;
                UnlockButtonEnabled = !SettingsService.GeneralSettings.Locked;
            });

            await ShowViewModel<LockApp4SalesViewModel>();
        }

        public async Task ShowMoreOptions()
        {
            // Changes made on the options screen come back as messages; a null contact person or
            // address is ignored, and otherwise the value is set on the current order and saved
            // with SaveChanges(true).
            _contactPersonChangedToken ??= _messenger.Subscribe<OrderContactPersonMessage>(async (message) =>
            {
                if (message.ContactPerson != null)
                {
                    OrderService.Order.ContactPerson = message.ContactPerson;
                    await OrderService.SaveChanges(true);
                }
            });

            _deliveryAddressChangedToken ??= _messenger.Subscribe<OrderDeliveryAddressMessage>(async (message) =>
            {
                if (message.DeliveryAddress != null)
                {
                    OrderService.Order.DeliveryAddress = message.DeliveryAddress;
                    await OrderService.SaveChanges(true);
                }
            });

            await SaveAndShowViewModel<OrderOptionsViewModel>();
        }

        public override async Task OnMenuItemClicked(MenuItem menuItem)
        {
            await OrderService.SaveChanges(false);
            await base.OnMenuItemClicked(menuItem);
        }

        /// <summary>
        /// Only the current tab's order is validated. PrepareAndValidate returns a non-blank
        /// message on failure, which stops before navigation; clearing ErrorMessage drops any
        /// message left from an earlier failed send before the store screen gets the order.
        /// </summary>
        public async Task StoreOrder()
        {
            var order = CurrentViewModel?.Order;
            if (order == null)
            {
                return;
            }

            string errorMessage = order.PrepareAndValidate(OrderService.Customer);

            if (!String.IsNullOrWhiteSpace(errorMessage))
            {
                ShowError(errorMessage);
                return;
            }

            order.ErrorMessage = null;

            await SaveAndShowViewModel<StoreOrderViewModel, Order>(order);
        }

        public void SendOrder()
        {
            // All orders are sent together when types are not sent separately and more than one
            // order exists. Example: two order types with SendOrderTypesSeparate false ask to send
            // both; otherwise only the current tab's order is offered.
            if (!SettingsService.OrderSettings.SendOrderTypesSeparate && OrderService.Orders.List.Count > 1)
            {
                ShowConfirmDialog("ConfirmSendAllOrders".Translate(), "SendAllOrdersTitle".Translate(), async (confirmed) =>
                {
                    if (confirmed)
                    {
                        await SendAllOrders();
                    }
                });
            }
            else
            {
                var order = CurrentViewModel?.Order;

                if (order == null)
                {
                    return;
                }

                // The order is captured before the dialog opens, so the confirmation sends the
                // order that was current when Send was pressed.
                ShowConfirmDialog("ConfirmSendOrder".Translate(order.OrderType.Name), "SendOrderTitle".Translate(order.OrderType.Name), async (confirmed) =>
                {
                    if (confirmed)
                    {
                        await SendOrderConfirmed(order);
                    }
                });
            }
        }

        public async Task Signature()
        {
            await SaveAndShowViewModel<SignatureViewModel>();
        }
        public override async Task<bool> OnBackPressed()
        {
            await OrderService.SaveChanges(false);
            return await base.OnBackPressed();
        }

        #region private methods

        private static Logger Log = new Logger(typeof(OrderViewModel));

        /// <summary>
        /// Called from the HasChanges callback and from sorting (both with true) and from tab
        /// switches (with false). The computed properties have no backing fields, so each one is
        /// raised explicitly, and the child view model is updated last.
        /// </summary>
        private void RefreshCurrentOrder(bool shouldExecuteRefreshCommand)
        {
            RaisePropertyChanged(() => OrderHasSignature);

            if (shouldExecuteRefreshCommand)
            {
                RefreshCommand?.Execute();
            }

            RaisePropertyChanged(() => DeliveryAddress);
            RaisePropertyChanged(() => ContactPerson);
            RaisePropertyChanged(() => SubTotal);
            RaisePropertyChanged(() => ShippingCosts);
            RaisePropertyChanged(() => Vat);
            RaisePropertyChanged(() => Total);

            CurrentViewModel?.Update();
        }

        private async Task LoadPricesFromBackoffice()
        {
            // Runs only when the setting is on, the app is in online mode, a customer is selected
            // and the order has lines; in every other case it returns without doing anything.
            if (OrderSettings.LoadPricesFromBackofficeOnOrderView && _connectionSettings.OnlineMode && OrderService.Customer != null && OrderService.Order.OrderLines.Count > 0)
            {
                // Errors are shown rather than rethrown, so OnResume always completes; unknown
                // errors are also logged. The using block closes the loading dialog even when an
                // exception is thrown.
                try
                {
                    using (ShowLoadingDialog("LoadPricesFromBackoffice"))
                    {
                        await OrderService.LoadPricesFromBackoffice(null);
                    }
                }
                catch (OfflineModeException)
                {
                    ShowError("OfflineModeEnabled".Translate());
                }
                catch (RestException ex)
                {
                    ShowError(ex.GetErrorMessage());
                }
                catch (System.Exception ex)
                {
                    Log.Error("Unknown error while Loading prices from backoffice", ex);
                    ShowError(ex.Message);
                }
            }
        }

        private async Task SendOrderConfirmed(Order order)
        {
            // The same validation as StoreOrder, run once the user has confirmed.
            string errorMessage = order.PrepareAndValidate(OrderService.Customer);

            if (!String.IsNullOrWhiteSpace(errorMessage))
            {
                ShowError(errorMessage);
                return;
            }

            order.ErrorMessage = null;

            using (ShowLoadingDialog("SendingOrder", order.OrderType.Name))
            {
                // Success is judged afterwards from OrderNumber and ErrorMessage rather than from
                // an exception escaping this call.
                await order.SendOrderWithErrorHandling(
                    async () =>
                    {
                        var orderNumber = await RealTimeDataService.SendOrder(order, OrderService.Customer);

                        Log.Info($"OrderNumber retrieved from the backoffice: {orderNumber} - {order.OrderGuid}");

                        order.OrderNumber = orderNumber;
                    },
                    Log
                );
            }

            // A missing order number or any error message counts as a failure, and the order is
            // then not stored.
            if (String.IsNullOrEmpty(order.OrderNumber) || !String.IsNullOrEmpty(order.ErrorMessage))
            {
                ShowError(order.ErrorMessage, "BackofficeError".Translate());
                return;
            }

            // Captured before StoreOrder runs; ShowOrderLines uses this value rather than reading
            // OrderService.Customer again.
            var customerGuid = OrderService.Customer.CustomerGuid;

            await OrderService.StoreOrder(order, OrderService.Customer, OrderStatus.SendToBackoffice);

            RefreshCommand?.Execute();
            await RaisePropertyChanged(() => IsCustomerSelected);

            await ShowOrderLines(order.OrderNumber, order.OrderType.Name, customerGuid);
        }

        /// <summary>
        /// Fetches the lines of the sent order from the backoffice with a named command and shows
        /// them through HandleFlexibleCommand, titled with the translated order type followed by
        /// the number; any failure becomes an error message.
        /// </summary>
        private async Task ShowOrderLines(string orderNumber, string orderType, Guid customerGuid)
        {
            var parameters = new Dictionary<string, string> { { "OrderNr", orderNumber } };
            try
            {
                var response = await RealTimeDataService.ExecuteCommand("OptA4SGetOrderLinesForOrder", "1", parameters);

                await HandleFlexibleCommand(response, orderType.Translate() + " " + orderNumber, null, customerGuid.ToString());
            }
            catch (System.Exception ex)
            {
                ShowError("BackofficeError" + "\r\n" + "Technical information:" + "\r\n" + ex.Message);
            }
        }
        /// <summary>
        /// Both overloads save pending edits with SaveChanges(false) before navigating.
        /// </summary>
        private async Task SaveAndShowViewModel<TViewModel, TRequest>(TRequest viewModelRequest) where TViewModel : IMvxViewModel<TRequest>
        {
            await OrderService.SaveChanges(false);
            await ShowViewModel<TViewModel, TRequest>(viewModelRequest);
        }

        private async Task SaveAndShowViewModel<TViewModel>() where TViewModel : IMvxViewModel
        {
            await OrderService.SaveChanges(false);
            await ShowViewModel<TViewModel>();
        }

        /// <summary>
        /// All orders are validated first; the first failure shows its message and nothing is sent.
        /// Otherwise every order is wrapped as a StoredOrder with status Backup and passed to the
        /// progress screen.
        /// </summary>
        private async Task SendAllOrders()
        {
            bool errorOccurred = false;

            foreach (var order in OrderService.Orders.List)
            {
                string errorMessage = order.PrepareAndValidate(OrderService.Customer);

                if (!String.IsNullOrWhiteSpace(errorMessage))
                {
                    ShowError(errorMessage);
                    errorOccurred = true;
                    break;
                }
            }

            if (errorOccurred)
            {
                return;
            }

            await ShowViewModel<SendOrdersProgressViewModel, List<StoredOrder>>(OrderService.Orders.List.Select(x => new StoredOrder(x, OrderService.Customer, OrderStatus.Backup)).ToList());
        }
        public override async Task Sorting()
        {
            ShowFilterPopUpFunction.Invoke();
        }
        /// <summary>
        /// Clears the Selected flag on every option, saves the chosen option for this view model
        /// type, re-sorts the order list with it and refreshes, including RefreshCommand.
        /// </summary>
        public void SortingOptionSelected(SortOption selectedSortingOption)
        {
            foreach (var item in SortingOptions)
            {
                item.Selected = false;
            }

            SortingService.SaveAndSetSortOption(selectedSortingOption, GetType());
            SortingService.Sort(OrderService.Orders.List, GetType());
            RefreshCurrentOrder(true);
        }
        #endregion
    }
}
