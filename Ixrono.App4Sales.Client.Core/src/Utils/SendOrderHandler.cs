/*
 * Sends one stored order to the back office and files it as sent. The order is validated first and
 * then sent only if it has no order number yet. The returned number is saved with the order before
 * the file moves to the sent folder. Any failure is reported through the order's ErrorMessage, and
 * the caller always gets a result that wraps the same order.
 */
using System.Threading.Tasks;
using Ixrono.App4Sales.Client.Core.ChildViewModels;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.MvvmcrossEx.Plugins;

namespace Ixrono.App4Sales.Client.Core.Utils
{
    public static class SendOrderHandler
    {
        static readonly Logger Log = new Logger(typeof(SendOrderHandler));

        public static async Task<SendOrderResultViewModel> SendOrder(StoredOrder order)
        {
            var orderService = MvvmCross.Mvx.IoCProvider.Resolve<IOrderService>();
            var realTimeDataService = MvvmCross.Mvx.IoCProvider.Resolve<IRealTimeDataService>();

            var result = new SendOrderResultViewModel
            {
                CurrentOrder = order
            };

            // Validation failure sets ErrorMessage and returns before any network call. The order
            // keeps its current folder and status.
            var error = order.Order.PrepareAndValidate(order.Customer);
            if (!string.IsNullOrWhiteSpace(error))
            {
                order.Order.ErrorMessage = error;
                return result;
            }

            await order.Order.SendOrderWithErrorHandling(async () =>
            {
                // The number is stored with the order right after it arrives. If the move below
                // fails, a later call sees the number and skips sending again.
                if (string.IsNullOrWhiteSpace(order.Order.OrderNumber))
                {
                    var orderNumber = await realTimeDataService.SendOrder(order.Order, order.Customer);
                    Log.Info($"OrderNumber retrieved from the backoffice: {orderNumber} - {order.Order.OrderGuid}");
                    order.Order.OrderNumber = orderNumber;
                    await orderService.StoreOrder(order.Order, order.Customer, order.OrderStatus);
                }

                if (!string.IsNullOrWhiteSpace(order.Order.OrderNumber))
                {
                    // A failed move is only logged and not reported to the user. The order already
                    // has its number, so ErrorMessage stays unset.
                    var succeeded = await orderService.Move(order, order.OrderStatus, OrderStatus.OrdersSend);
                    if (!succeeded)
                    {
                        // Not a problem on  the user side -> Let the developers know (via App4Sales)
                        Log.Error("File not moved for order " + order.Order.OrderNumber);
                    }
                }
                else
                {
                    // Reached when the back office returned a blank number. The order stays in its
                    // current status folder.
                    order.Order.ErrorMessage = "NoOrderNumberReceived".Translate(order.Order.OrderType.Name);
                }
            }, Log);

            return result;
        }
    }
}
