/*
 * Shows one list of stored orders with a single status, as a child of a StoredOrdersViewModel. It
 * reloads the list from the order service each time it resumes. The orders come back sorted by
 * last save time, newest first. Assigning a non-null list notifies the parent. The title shows the
 * number of orders loaded, for example "Open (3)".
 */
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;
using Ixrono.App4Sales.Client.Models.Enums;
using System.Collections.Generic;
using Ixrono.App4Sales.Client.Models;
using System.Threading.Tasks;
using System.Linq;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class OrdersListViewModel : A4SViewModelBase
    {
        private OrderStatus _orderStatus;

        private StoredOrdersViewModel _parent;

        public int Index { get; }

        private string _title;

        public override string Title
        {
            // The translated title gets the order count in parentheses only once a list has been
            // loaded; before that, only the plain text is shown.
            get => Orders == null ? TextSource.GetText(_title) : TextSource.GetText(_title) + $" ({Orders.Count})";
        }

        private List<StoredOrder> _orders;

        public List<StoredOrder> Orders
        {
            get => _orders;
            set
            {
                SetProperty(ref _orders, value);
                RaisePropertyChanged(() => Orders);
                // Only non-null lists notify the parent. The parent is set only by the
                // four-argument constructor, which must be used for this call to work.
                if (Orders != null)
                {
                    _parent.OnContextChanged(this);
                }
            }
        }

        public OrdersListViewModel()
        {
        }

        public OrdersListViewModel(int index, OrderStatus status, string title, StoredOrdersViewModel parent)
        {
            _orderStatus = status;
            _title = title;
            _parent = parent;
            Index = index;
        }

        public override async Task OnResume()
        {
            // LoadOrders is async void, so OnResume returns before the orders arrive.
            LoadOrders();
        }

        public async void LoadOrders()
        {
            var orders = await OrderService.GetStoredOrders(_orderStatus);
            // A null result from the service leaves Orders null, so the parent is not notified.
            Orders = orders?.OrderByDescending(x => x.Order?.LastTimeSaved).ToList();
        }

        public async Task RestoreOrder(StoredOrder row)
        {
            await ShowViewModel<RestoreOrderViewModel, RestoreOrderViewModelRequest>(
                new RestoreOrderViewModelRequest(row, _orderStatus));
        }
    }
}
