/*
 * Backs the options menu for the current order. Prepare copies the order from OrderService and its
 * discount into an editable property, and Close writes that discount back and saves only when it
 * changed. The other commands read _order or OrderService, so Prepare has to run first. Most
 * commands close the menu and then show another view model. DeleteOrder and LoadPrices also handle
 * confirmation, loading and error dialogs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixrono.App4Sales.Client.Core.Exceptions;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.MvvmcrossEx.Core.Exceptions;
using Ixrono.MvvmcrossEx.Core.Extensions;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    /// <summary>
    /// Options menu for the current order. Most actions close this menu before opening the next
    /// screen.
    /// </summary>
    public class OrderOptionsViewModel : A4SViewModelBase
    {
        /// <summary>
        /// Shared by every instance and used only by the generic catch in LoadPrices.
        /// </summary>
        private static Logger Log = new Logger(typeof(OrderOptionsViewModel));

        /// <summary>
        /// Set in Prepare and then shared by Close and DeleteOrder; null until Prepare runs.
        /// </summary>
        private Order _order;
        /// <summary>
        /// Working copy of the discount that the view edits; it reaches the order only through
        /// Close.
        /// </summary>
        private decimal _orderDiscount;

        public decimal OrderDiscount { get => _orderDiscount; set => SetProperty(ref _orderDiscount, value);  }


        /// <summary>
        /// Read from user settings on each access; nothing raises a change notification for it.
        /// </summary>
        public bool DiscountAllowed => SettingsService.UserSettings.DiscountAllowed;

        /// <summary>
        /// A null order or order type gives " discount (%)", since concatenating null yields an
        /// empty string; an order type named "Standard" gives "Standard discount (%)".
        /// </summary>
        public string OrderDiscountPercentage => (_order?.OrderType?.Name) + " discount (%)";

        /// <summary>
        /// Falls back to an empty string when the translation returns null.
        /// </summary>
        public string SendOrderTypesSeparateDescription => "SendOrderTypesSeparate".Translate() ?? "";
        /// <summary>
        /// No backing field: the value lives in the order settings, so the setter raises the change
        /// notification itself.
        /// </summary>
        public bool SendOrderTypesSeparate { get => SettingsService.OrderSettings.SendOrderTypesSeparate;
                                             set { SettingsService.OrderSettings.SendOrderTypesSeparate = value; RaisePropertyChanged(() => SendOrderTypesSeparate); }
        }
        public bool AllowMultipleOrderTypes => SettingsService.OrderSettings.AllowMultipleOrderTypes;
        public bool DeliveryAddressEnabled => true;
        public bool NotesEnabled => true;
        public bool ScanEnabled => true;

        /// <summary>
        /// Assumes a current order exists, since a null Order throws here.
        /// </summary>
        public override void Prepare()
        {
            _order = OrderService.Order;
            // A null discount becomes 0, the same default that Close compares against.
            OrderDiscount = _order.OrderDiscount.GetValueOrDefault(0);
        }

        public async Task Close()
        {
            // Save Discount
            if(_order.OrderDiscount.GetValueOrDefault(0) != OrderDiscount)
            {
                // Because both sides default to 0, a null discount left at 0 is not written or
                // saved, while null edited to 5 sets 5 and saves.
                _order.OrderDiscount = OrderDiscount;
                await OrderService.SaveChanges(true);
            }

            // Reached whether or not a save was needed.
            await NavigationService.Close(this);
        }

        public void DeleteOrder()
        {
            // Without an order there is nothing to name or delete, so an error is shown and no
            // dialog opens.
            if (_order == null)
            {
                ShowError("NoOrderTypeFound".Translate());
                return;
            }
            // The confirmation text depends on App4Customers, and both texts take the order type
            // name.
            ShowConfirmDialog(
                (App4Customers ? "DeleteOrderTypeA4C" : "DeleteOrderType").Translate(_order.OrderType?.Name),
                "DeleteOrderTypeTitle".Translate(_order.OrderType?.Name),
                async (confirmed) =>
                {
                    // Declining leaves the order and the open menu untouched.
                    if (confirmed)
                    {
                        // Starts true so that an order without lines counts as deleted and the
                        // menu closes.
                        bool ok = true;
                        // An order without lines is not deleted through OrderService, and the menu
                        // just closes.
                        if (_order.OrderLines?.Count > 0)
                        {
                            ok = await OrderService.Delete(this._order);
                        }
                        // On failure the menu stays open behind the error.
                        if (!ok)
                        {
                            ShowError("CouldNotDeleteOrder".Translate(_order.OrderType?.Name));
                        }
                        else
                        {
                            await NavigationService.Close(this);
                        }
                    }
                });

        }


        /// <summary>
        /// The menu closes before navigating, so that closing it does not also close the new
        /// screen.
        /// </summary>
        public async Task ChangeContact()
        {
            await NavigationService.Close(this);
            await this.ShowViewModel<OrderChangeContactViewModel>();
        }

        public void NotImplemented()
        {
            ShowInfoConfirm("FunctionNotImplemented".Translate(), "NotImplemented".Translate());
        }

        public void SendEmail()
        {
            // Closes the menu without opening another screen.
            NavigationService.Close(this);
        }

        public void PrintOrder()
        {
            NavigationService.Close(this);
        }

        public void ShowPreview()
        {
            NavigationService.Close(this);
        }

        public async Task Scan()
        {
            await NavigationService.Close(this);
            // The order setting chooses between the camera scanner and the other scan screen,
            // after the menu has closed.
            if (SettingsService.OrderSettings.UseCameraScanner)
            {
                await this.ShowViewModel<CameraScannerViewModel>();
            }
            else
            {
                await this.ShowViewModel<ScanViewModel>();
            }
        }

        public async Task LoadPrices()
        {
            try
            {
                // Prices are loaded only when there is a customer and at least one line. A null
                // Order throws here and lands in the generic catch.
                if (OrderService.Customer == null || OrderService.Order.OrderLines.Count == 0)
                {
                    // The menu closes only when the user acknowledges the message, through the
                    // callback.
                    ShowInfoConfirm("NoCustomerSelected".Translate(), null, () => { NavigationService.Close(this); });
                    return;
                }

                // Disposing the loading dialog hides it, even when the load throws.
                using (ShowLoadingDialog("LoadPricesFromBackoffice"))
                {
                    await OrderService.LoadPricesFromBackoffice();
                }
                // Reached only after a successful load; any exception skips it and leaves the menu
                // open with an error.
                NavigationService.Close(this);
            }
            catch (Core.Exceptions.OfflineModeException)
            {
                // The specific exceptions are caught before the generic one, which would otherwise
                // take them.
                ShowError("OfflineModeEnabled".Translate());
            }
            catch (MvvmcrossEx.Core.Exceptions.RestException ex)
            {
                ShowError(ex.GetErrorMessage());
            }
            catch(Exception ex)
            {
                // Only the unexpected case is logged; the known cases show just a message.
                Log.Error("Unknown error while Loading prices from backoffice", ex);
                ShowError(ex.Message);
            }
        }

        public async Task EditNotes()
        {
            await NavigationService.Close(this);
            await this.ShowViewModel<OrderNotesViewModel>();
        }

        public async Task ChangeDeliveryAddress()
        {
            await NavigationService.Close(this);
            await this.ShowViewModel<OrderChangeDeliveryAddressViewModel>();
        }

        public async Task AddAttachments()
        {
            await NavigationService.Close(this);
            await this.ShowViewModel<OrderAttachmentsViewModel>();
        }

        public async Task Cancel()
        {
            // Unlike Close, this does not write OrderDiscount back, so an edited discount is
            // dropped.
            await NavigationService.Close(this);
        }
    }
}
