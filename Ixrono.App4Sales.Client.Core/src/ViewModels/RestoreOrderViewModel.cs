/*
 * Offers the actions available on one stored order: copying or restoring it into the active order,
 * sending it, or deleting it. Prepare takes the order and its status from the navigation request,
 * and the Can flags derive from that status so the view can enable only the fitting buttons. Copy
 * and Restore both pass Validate first, then hand the order to the order service and, on success,
 * show the order screen with the navigation stack cleared. Send and Delete close this screen on
 * success and stay open with an error otherwise.
 */
using System.Threading.Tasks;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.MvvmcrossEx.Core.Extensions;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class RestoreOrderViewModel : A4SViewModelBase<RestoreOrderViewModelRequest>
    {
        private StoredOrder _recoverableOrder;
        private OrderStatus _orderStatus;

        /// <summary>
        /// Deleting is offered for every status except Deleted.
        /// </summary>
        public bool CanDelete => OrderStatus != OrderStatus.Deleted;

        /// <summary>
        /// Restoring is offered unless the order was already sent or deleted.
        /// </summary>
        public bool CanRestore => OrderStatus != OrderStatus.Sent && OrderStatus != OrderStatus.Deleted;

        /// <summary>
        /// Only completed orders can be sent from here.
        /// </summary>
        public bool CanSend => OrderStatus == OrderStatus.Completed;

        public StoredOrder RecoverableOrder
        {
            get => _recoverableOrder;
            set => SetProperty(ref _recoverableOrder, value);
        }

        public OrderStatus OrderStatus
        {
            get => _orderStatus;
            set => SetProperty(ref _orderStatus, value);
        }

        public override void Prepare(RestoreOrderViewModelRequest parameter)
        {
            RecoverableOrder = parameter.Order;
            OrderStatus = parameter.Status;
        }

        public async Task Copy()
        {
            if (Validate())
            {
                // Copy passes true as the last argument where Restore passes false; the rest of
                // the flow is the same, and a false result means the service refused the restore.
                var restored = await OrderService.RestoreOrder(RecoverableOrder, OrderStatus, true);

                if (restored)
                {
                    await this.ClearStackAndShowViewModel<OrderViewModel>(true);
                }
                else
                {
                    ShowError(TextSource.GetText("RestoreOrderNotAllowed"));
                }
            }
        }

        public async Task Restore()
        {
            if (Validate())
            {
                var restored = await OrderService.RestoreOrder(RecoverableOrder, OrderStatus, false);

                if (restored)
                {
                    await this.ClearStackAndShowViewModel<OrderViewModel>(true);
                }
                else
                {
                    ShowError("RestoreOrderNotAllowed".Translate());
                }
            }
        }

        public override async Task Send()
        {
            // The loading dialog is disposed when the block exits, including on the early return
            // after an error, so the screen stays open with the message shown.
            using (ShowLoadingDialog())
            {
                var result = await Utils.SendOrderHandler.SendOrder(RecoverableOrder);

                if (result.HasError)
                {
                    ShowError(result.ErrorMessage);
                    return;
                }

                await NavigationService.Close(this);
            }
        }

        public void Delete()
        {
            // The order type name is read with a null-conditional, so a missing Order gives texts
            // without a name instead of failing here.
            ShowConfirmDialog(TextSource.GetText("DeleteOrderType", RecoverableOrder.Order?.OrderType.Name),
                              TextSource.GetText("DeleteOrderTypeTitle", RecoverableOrder.Order?.OrderType.Name),
                              
                              async confirmed =>
                              {
                                  if (confirmed)
                                  {
                                      // Moves the order from its current status to Deleted; this
                                      // runs only after the user answers the dialog, so the screen
                                      // stays open until then.
                                      var deleted = await OrderService.Move(RecoverableOrder, _orderStatus, OrderStatus.Deleted);

                                      if (deleted)
                                      {
                                          await NavigationService.Close(this);
                                      }
                                      else
                                      {
                                          ShowError(TextSource.GetText("DeleteOrderFailed"));
                                      }
                                  }
                              });
        }

        public async Task Cancel()
        {
            await NavigationService.Close(this);
        }

        private bool Validate()
        {
            // Reads RecoverableOrder.Order.OrderType with no null checks, so Prepare must have
            // supplied an order whose Order is set.
            if (!OrderService.RestoreOrderAllowed(RecoverableOrder.Order.OrderType))
            {
                ShowError(TextSource.GetText("RestoreOrderNotAllowed"));
                return false;
            }

            return true;
        }
    }
}
