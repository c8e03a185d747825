/*
 * Same pattern as the mobile order-line adapter, for the regular layout with OrderTypeViewModel.
 * Binding sets only the position on a reused row control, and every control ever created is
 * remembered so that its background can be redrawn later. Replacing the source rebinds everything.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Droid.Controls;
using Ixrono.App4Sales.Client.Droid.Handlers;
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Droid.Adapters
{
    public class OrderRowRecyclerAdapter : RecyclerView.Adapter
    {
        private List<OrderLine> _rows;
        private List<OrderHeader> _orderHeaders;
        private OrderTypeViewModel _viewModel;
        private ActionModeHandler<OrderLine> _actionModeHandler;
        /// <summary>
        /// Grows by one entry each time the recycler asks for a new holder and is never trimmed, so
        /// it holds every row control the recycler made.
        /// </summary>
        private List<A4SOrderLineRow> _layouts;

        public override int ItemCount { get => _rows?.Count ?? 0; }

        public OrderRowRecyclerAdapter(
            List<OrderLine> rows, 
            List<OrderHeader> orderHeaders, 
            OrderTypeViewModel viewModel,
            ActionModeHandler<OrderLine> actionModeHandler)
        {
            _rows = rows;
            _orderHeaders = orderHeaders;
            _viewModel = viewModel;
            _actionModeHandler = actionModeHandler;

            _layouts = new List<A4SOrderLineRow>();
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var row = (holder.ItemView as A4SOrderLineRow);
            // The position is the only thing passed on bind, so a row control that is reused picks
            // up its new index here.
            row.Position = position;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var orderLineRow = new A4SOrderLineRow(parent.Context, _orderHeaders, _viewModel, _actionModeHandler);

            _layouts.Add(orderLineRow);

            return new CustomViewHolder(orderLineRow);
        }

        public void SetSource(List<OrderLine> rows)
        {
            _rows = rows;

            // Notifies the recycler that everything changed, because no finer change information
            // is available when the whole list is swapped.
            NotifyDataSetChanged();
        }

        public void RedrawBackground()
        {
            // Calls SetBackground on all remembered controls, whether or not they are on screen at
            // the moment.
            foreach (var layout in _layouts)
            {
                layout.SetBackground();
            }
        }
    }
}
