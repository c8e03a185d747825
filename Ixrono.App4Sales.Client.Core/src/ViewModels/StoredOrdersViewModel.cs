/*
 * Shows stored orders in four lists, one per status, built with indexes 0 to 3 that match the tab
 * positions. Changes to SelectedIndex and to each list's context keep SendButtonEnabled true only
 * when the completed tab is selected and holds orders. SendAllOrders asks for confirmation,
 * fetches the completed orders and opens the send progress screen with them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.MvvmcrossEx.Core.Extensions;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class StoredOrdersViewModel : A4SViewModelBase
    {
        private int _selectedIndex;

        public StoredOrdersViewModel()
        {
            CompletedOrdersViewModel = new OrdersListViewModel(0, OrderStatus.Completed, "CompletedOrders", this);

            IncompleteOrdersViewModel = new OrdersListViewModel(1, OrderStatus.Stored, "IncompleteOrders", this);

            SentOrdersViewModel = new OrdersListViewModel(2, OrderStatus.Sent, "SentOrders", this);

            DeletedOrdersViewModel = new OrdersListViewModel(3, OrderStatus.Deleted, "DeletedOrders", this);
        }

        /// <summary>
        /// Raised with the list that changed as sender, so listeners can tell which tab's content
        /// moved.
        /// </summary>
        public event EventHandler ContextChanged;

        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                SetProperty(ref _selectedIndex, value);
                // Example: switching to tab 1 disables sending; switching back to 0 enables it
                // only if the completed list exists and is not empty.
                SendButtonEnabled = value == 0 && CompletedOrdersViewModel.Orders?.Count > 0;
            }
        }

        public OrdersListViewModel CompletedOrdersViewModel { get; }

        public OrdersListViewModel IncompleteOrdersViewModel { get; }

        public OrdersListViewModel SentOrdersViewModel { get; }

        public OrdersListViewModel DeletedOrdersViewModel { get; }

        public void OnContextChanged(OrdersListViewModel callingVM)
        {
            ContextChanged?.Invoke(callingVM, EventArgs.Empty);

            // Recomputed here as well, because a list changing its content can empty or fill the
            // completed tab without the selected tab changing.
            SendButtonEnabled = SelectedIndex == 0 && CompletedOrdersViewModel.Orders?.Count > 0;
        }

        public async override Task OnResume()
        {
            await base.OnResume();

            await SentOrdersViewModel.OnResume();
            await CompletedOrdersViewModel.OnResume();
            await IncompleteOrdersViewModel.OnResume();
            await DeletedOrdersViewModel.OnResume();
        }

        public void SendAllOrders()
        {
            // Sending is offered only from the completed tab; on any other tab this does nothing.
            if (SelectedIndex == 0)
            {
                ShowConfirmDialog("ConfirmSendCompletedOrders".Translate(), null,
                    async confirmed => 
                    {
                        if(confirmed)
                        {
                            // The orders are fetched again after confirmation rather than taken
                            // from the list on screen.
                            var completedOrders = await OrderService.GetStoredOrders(OrderStatus.Completed);

                            await ShowViewModel<SendOrdersProgressViewModel, List<StoredOrder>>(completedOrders);
                        }                        
                    }
                );
            }
        }
    }
}
