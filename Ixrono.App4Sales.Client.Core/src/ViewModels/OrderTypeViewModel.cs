/*
 * Backs an order screen in two modes. In the first, the caller passes order lines and headers
 * explicitly, as for an order opened from history. In the second, it follows the current order
 * held by the order service. Order, OrderLines and Headers each fall back to the service when no
 * explicit data was given. The methods delete or edit lines by id through the service, or open a
 * single line. Update re-notifies all three properties after outside changes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Extensions;
using System.Collections.Generic;
using Ixrono.App4Sales.Client.Models.Interfaces;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class OrderTypeViewModel : A4SViewModelBase
    {
        private IItemService _itemService;

        public OrderTypeViewModel()
        {
            _itemService = Mvx.IoCProvider.Resolve<IItemService>();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the item service is resolved before the
        /// passed data is stored.
        /// </summary>
        public OrderTypeViewModel(List<IOrderLine> orderLines, List<OrderHeader> headers, bool fromHistory) : this()
        {
            _headers = headers;
            // Each line is cast to the concrete OrderLine type, so a list holding another
            // IOrderLine implementation throws InvalidCastException here.
            _orderLines = orderLines.Select(x => (OrderLine)x).ToList();
            _fromHistory = fromHistory;
        }

        private List<OrderHeader> _headers;

        private bool _fromHistory;

        private Order _order;

        private List<OrderLine> _orderLines;

        public Order Order
        {
            get { return _order ?? OrderService.Order; }
        }

        public List<OrderLine> OrderLines
        {
            get
            {
                // Explicit lines take priority; the order discount is applied to them only when an
                // explicit order is set.
                if (_orderLines != null)
                {
                    if (_order != null)
                    {
                        _orderLines.SetOrderDiscount(_order.OrderDiscount);
                    }
                    return _orderLines;
                }

                // Otherwise the current order's discount is reapplied to its lines on every read,
                // and both steps yield null when the service has no current order.
                OrderService.Order?.OrderLines.SetOrderDiscount(Order.OrderDiscount);
                return OrderService.Order?.OrderLines;
            }
        }

        public List<OrderHeader> Headers
        {
            get
            {
                // An explicit header list is used only when it has at least one entry; a null or
                // empty list falls back to the service's headers.
                return _headers?.Count > 0 ? _headers : OrderService.GetOrderHeaders();
            }
        }

        public string GetImageUrl(string pictureId)
        {
            return _itemService.GetImageUrl(pictureId);
        }

        public void DeleteOrderLines(List<Guid> ids)
        {
            // Deletion happens only when the dialog callback receives true; cancelling leaves the
            // lines untouched and sends no notification.
            ShowConfirmDialog("RemoveOrderLines".Translate(), "DeleteTitle".Translate(), obj =>
            {
                if (obj)
                {
                    OrderService.DeleteOrderLines(ids, true);
                    RaisePropertyChanged(() => OrderLines);
                }
            });
        }

        public async Task EditOrderLines(List<Guid> ids)
        {
            var items = OrderService.GetOrderLines(ids);
            await NavigationService.Navigate<EditMultiOrderLinesViewModel, AddToOrderViewModelRequest>(
                new AddToOrderViewModelRequest(items));
        }

        public async Task OpenOrderLine(OrderLine line)
        {
            if (line == null)
            {
                return;
            }

            // A line from history is resolved again by item code, and the item is opened fresh,
            // not as the stored line; if no item with that code exists, an error naming the code
            // is shown. Otherwise the existing line itself is opened for editing.
            if (_fromHistory)
            {
                var item = await ItemService.GetItemByCode(line.ItemCode);
                if (item == null)
                {
                    ShowError("ItemNotFound".Translate(line.ItemCode));
                }
                else
                {
                    await ShowViewModel<AddToOrderViewModel, AddToOrderViewModelRequest>(
                        new AddToOrderViewModelRequest(line.ItemCode, -1, false));
                }
            }
            else
            {
                await ShowViewModel<AddToOrderViewModel, AddToOrderViewModelRequest>(
                    new AddToOrderViewModelRequest(line, false));
            }
        }

        public void Update()
        {
            RaisePropertyChanged(() => Order);
            RaisePropertyChanged(() => OrderLines);
            RaisePropertyChanged(() => Headers);
        }
    }
}
