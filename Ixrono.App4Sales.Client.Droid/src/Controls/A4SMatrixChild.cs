/*
 * Shows one MatrixEntry as a table row: its image, code, description, an optional stock label and
 * the total quantity ordered under its id. Unless the catalog adds items per order type, the row
 * shows that total and selects every item with its child id when clicked. It re-reads the total
 * whenever the shared MatrixViewModel reports a change to an item with the same child id.
 * Assigning MatrixEntry reloads the row.
 */
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Extensions;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Extensions;

namespace Ixrono.App4Sales.Client.Droid.Controls
{
    public class A4SMatrixChild : TableRow
    {
        MatrixViewModel _viewModel;
        TextView _quantityField;
        TextView _stockLabel;
        View _stockLine;
        MatrixEntry _matrixEntry;

        public A4SMatrixChild(Context context, MatrixViewModel viewModel) : this(context, null, viewModel)
        {
        }

        public A4SMatrixChild(Context context, IAttributeSet attrs, MatrixViewModel viewModel) : base(context, attrs)
        {
            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.MatrixChild, this);

            _quantityField = FindViewById<TextView>(Resource.Id.Quantity);
            _stockLabel = FindViewById<TextView>(Resource.Id.StockLabel);
            _stockLine = FindViewById<View>(Resource.Id.StockLine);

            _viewModel = viewModel;

            // In this mode the quantity is hidden and no click or QuantityChanged handler is
            // attached, though LoadValues still fills the hidden field.
            if (_viewModel.CatalogSettings.AddItemPerOrderType)
            {
                _quantityField.Visibility = ViewStates.Gone;
            }
            else
            {
                _quantityField.Visibility = ViewStates.Visible;

                Click += (sender, e) =>
                {
                    // Selects by child id only; MatrixEntry is read at click time, so the row's
                    // current entry is used.
                    viewModel.SetSelectedItems(null, MatrixEntry.Id);
                };

                viewModel.QuantityChanged += (items, quantity) =>
                {
                    // The null-conditional lets this handler run before any MatrixEntry is
                    // assigned.
                    if (items.Any(x => x.MatrixChildId == MatrixEntry?.Id))
                    {
                        RefreshQuantity();
                    }
                };

            }

        }

        public MatrixEntry MatrixEntry
        {
            get
            {
                return _matrixEntry;
            }
            set
            {
                _matrixEntry = value;
                LoadValues();
            }
        }

        public void RefreshQuantity()
        {
            var quantity = _viewModel.GetQuantityForMatrixChild(MatrixEntry.Id);
            // A null total shows as "0".
            _quantityField.Text = (quantity ?? 0.0m).ToString("N0");
        }

        void LoadValues()
        {
            _stockLabel.Text = _viewModel.CatalogSettings.ShowStock ? "Stock".Translate() : "";
            _stockLine.Visibility = _viewModel.CatalogSettings.ShowStock ? ViewStates.Visible : ViewStates.Gone;

            var image = FindViewById<GlideImageView>(Resource.Id.image);
            var imageUrl = _viewModel.GetImageUrl(MatrixEntry.Id);
            if (!string.IsNullOrWhiteSpace(imageUrl))
            {
                // Glide skips both caches and scales the image to fit a 120 by 120 box, so each
                // load fetches the image again.
                var glideOptions = new Com.Bumptech.Glide.Request.RequestOptions()                    
                    .InvokeDiskCacheStrategy(Com.Bumptech.Glide.Load.Engine.DiskCacheStrategy.None)
                    .SkipMemoryCache(true)
                    .FitCenter()
                    .Override(120,120);
                GlideExtensions.LoadImage(Context, imageUrl, image, glideOptions);
            }
            else
            {
                image.ImageUrl = "";
            }

            FindViewById<TextView>(Resource.Id.code).Text = MatrixEntry.Code;
            // The description is written only when it differs from the code; otherwise the label
            // keeps whatever text it already had.
            if (!MatrixEntry.Code.IsEquals(MatrixEntry.Description))
            {
                FindViewById<TextView>(Resource.Id.description).Text = MatrixEntry.Description;
            }

            RefreshQuantity();
        }
    }
}
