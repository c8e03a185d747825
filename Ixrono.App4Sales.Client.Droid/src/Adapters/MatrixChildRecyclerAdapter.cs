/*
 * Feeds a list of matrix entries into a RecyclerView. Each new holder wraps a horizontal
 * matrix-child control that shares the one view model, and binding only swaps in the entry at that
 * position.
 */
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Models;

namespace Ixrono.App4Sales.Client.Droid.Adapters
{
    public class MatrixChildRecyclerAdapter : RecyclerView.Adapter
    {
        private List<MatrixEntry> _children;
        private MatrixViewModel _viewModel;

        /// <summary>
        /// A null list counts as empty, so the recycler shows no rows instead of failing.
        /// </summary>
        public override int ItemCount { get => _children?.Count ?? 0; }

        public MatrixChildRecyclerAdapter(List<MatrixEntry> children, MatrixViewModel viewModel)
        {
            _children = children;
            _viewModel = viewModel;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The cast relies on every item view having been created by OnCreateViewHolder below;
            // a recycled control is reused and only its entry changes.
            var child = (holder.ItemView as Controls.A4SMatrixChild);
            child.MatrixEntry = _children[position];
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new CustomViewHolder(new Controls.A4SMatrixChild(parent.Context, _viewModel)
            {
                Orientation = Orientation.Horizontal
            });
        }
    }
}
