/*
 * Shows a matrix header for a MatrixEntry fixed at construction: its code, description and the
 * total quantity ordered under its id. Unless the catalog adds items per order type, a click
 * selects every item with this header id. The total is re-read whenever the shared MatrixViewModel
 * reports a change to an item with the same header id.
 */
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Extensions;

namespace Ixrono.App4Sales.Client.Droid.Controls
{
    public class A4SMatrixHeader : LinearLayout
    {
        MatrixViewModel _viewModel;
        TextView _quantityField;

        public A4SMatrixHeader(Context context, MatrixEntry headerInfo, MatrixViewModel viewModel) : this(context, null, headerInfo, viewModel)
        {

        }

        public A4SMatrixHeader(Context context, IAttributeSet attrs, MatrixEntry headerInfo, MatrixViewModel viewModel) : base(context, attrs)
        {
            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.MatrixHeader, this);

            _viewModel = viewModel;
            _quantityField = FindViewById<TextView>(Resource.Id.Quantity);

            if (_viewModel.CatalogSettings.AddItemPerOrderType)
            {
                _quantityField.Visibility = ViewStates.Gone;
            }
            else
            {
                _quantityField.Visibility = ViewStates.Visible;

                Click += (sender, e) =>
                {
                    // Passes the header id with a null child id, the mirror of the child row's
                    // selection.
                    viewModel.SetSelectedItems(headerInfo.Id, null);
                };

                viewModel.QuantityChanged += (items, quantity) =>
                {
                    if (items.Any(x => x.MatrixHeaderId == headerInfo.Id))
                    {
                        RefreshQuantity();
                    }
                };
            }
            // Set before RefreshQuantity and LoadValues, which read the property; the handlers
            // above use the headerInfo parameter instead.
            HeaderInfo = headerInfo;
            RefreshQuantity();
            LoadValues();
        }
                
        /// <summary>
        /// Get-only, so the header entry can't change after construction.
        /// </summary>
        public MatrixEntry HeaderInfo { get; }

        public void RefreshQuantity()
        {
            var quantity = _viewModel.GetQuantityForMatrixHeader(HeaderInfo.Id);
            _quantityField.Text = (quantity ?? 0.0m).ToString("N0");
        }

        void LoadValues()
        {
            FindViewById<TextView>(Resource.Id.code).Text = HeaderInfo.Code;
            // When the description equals the code, the label is cleared so the same text isn't
            // shown twice.
            FindViewById<TextView>(Resource.Id.description).Text = !HeaderInfo.Code.IsEquals(HeaderInfo.Description) ? HeaderInfo.Description : null;
        }
    }
}
