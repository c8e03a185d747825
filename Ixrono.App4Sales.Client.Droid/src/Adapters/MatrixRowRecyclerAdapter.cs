/*
 * Shows a grid as rows of items in a RecyclerView. Each holder wraps a horizontal matrix-row
 * control, and binding hands that control the item list for its row.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Models;
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Droid.Adapters
{
    public class MatrixRowRecyclerAdapter : RecyclerView.Adapter
    {
        private List<List<Item>> _rows;
        private MatrixViewModel _viewModel;

        public override int ItemCount { get => _rows?.Count ?? 0; }

        public MatrixRowRecyclerAdapter(List<List<Item>> rows, MatrixViewModel viewModel)
        {
            _rows = rows;
            _viewModel = viewModel;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var row = (holder.ItemView as Controls.Matrix.A4SMatrixRow);
            row.Items = _rows[position];
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Every row control is created with the item count of the first row, not of the row it
            // will show later, because holders are reused across positions; e.g. if the first row
            // has 4 items, each new control gets 4.
            return new CustomViewHolder(new Controls.Matrix.A4SMatrixRow(parent.Context, _rows[0].Count, _viewModel)
            {
                Orientation = Orientation.Horizontal
            });
        }
    }
}
