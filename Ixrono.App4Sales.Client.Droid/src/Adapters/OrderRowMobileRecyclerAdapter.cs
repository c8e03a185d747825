/*
 * Drives a RecyclerView of order lines in the mobile layout. Each holder wraps an order-line row
 * control that gets the order headers, the view model and the shared action-mode handler. Binding
 * passes only the row's position, not the order line. The adapter keeps every control it creates
 * so that RedrawBackground can refresh them all, and SetSource replaces the list and forces a full
 * rebind.
 */
using Android.Views;
using Android.Support.V7.Widget;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Droid.Controls;
using Ixrono.App4Sales.Client.Droid.Handlers;
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Droid.Adapters
{
    public class OrderRowMobileRecyclerAdapter : RecyclerView.Adapter
    {
        private List<OrderLine> _rows;
        private List<OrderHeader> _orderHeaders;
        private OrderTypeMobileViewModel _viewModel;
        private ActionModeHandler<OrderLine> _actionModeHandler;
        /// <summary>
        /// Every row control created so far; the list only grows, because recycled holders keep
        /// their control and are not created again.
        /// </summary>
        private List<A4SOrderLineMobileRow> _layouts;

        public override int ItemCount { get => _rows?.Count ?? 0; }

        public OrderRowMobileRecyclerAdapter(
            List<OrderLine> source,
            List<OrderHeader> orderHeaders,
            OrderTypeMobileViewModel viewModel,
            ActionModeHandler<OrderLine> actionModeHandler)
        {
            _rows = source;
            _orderHeaders = orderHeaders;
            _viewModel = viewModel;
            _actionModeHandler = actionModeHandler;

            _layouts = new List<A4SOrderLineMobileRow>();
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var row = (holder.ItemView as A4SOrderLineMobileRow);
            // Only the index is handed over; the control receives no reference to this adapter's
            // current list here.
            row.Position = position;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var orderLineRow = new A4SOrderLineMobileRow(parent.Context, _orderHeaders, _viewModel, _actionModeHandler);

            _layouts.Add(orderLineRow);

            return new CustomViewHolder(orderLineRow);
        }

        public void SetSource(List<OrderLine> source)
        {
            _rows = source;

            // A full data-set change makes the recycler rebind every visible row, since the new
            // list may differ in length and order.
            NotifyDataSetChanged();
        }

        public void RedrawBackground()
        {
            // Covers all created controls, including those scrolled off screen and waiting for
            // reuse.
            foreach (var layout in _layouts)
            {
                layout.SetBackground();
            }
        }
    }
}
