/*
 * Saves the order passed in, with the order service's current customer, either as completed or as
 * stored. It then closes the screen; a failed save leaves it open with an error.
 */
using System.Threading.Tasks;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Models.Enums;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class StoreOrderViewModel : A4SViewModelBase<Order>
    {
        private Order _order;

        public override void Prepare(Order parameter)
        {
            _order = parameter;
        }

        public async Task Complete()
        {
            await StoreOrder(OrderStatus.Completed);
        }

        public async Task Incomplete()
        {
            await StoreOrder(OrderStatus.Stored);
        }

        public async Task Cancel()
        {
            await NavigationService.Close(this);
        }

        private async Task StoreOrder(OrderStatus status)
        {
            // Complete passes Completed and Incomplete passes Stored; both take this same path.
            var stored = await OrderService.StoreOrder(_order, OrderService.Customer, status);

            if (stored) //Return to the order screen
            {
                await NavigationService.Close(this);
            }
            else
            {
                ShowError(TextSource.GetText("OrderNotSaved"));
            }
        }
    }
}
