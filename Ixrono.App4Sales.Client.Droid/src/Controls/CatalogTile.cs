/*
 * Displays one catalog item as a tile or list row, and is reused for whichever ItemViewModel is
 * bound. Setting ItemViewModel to a model with an Item runs InitializeControl. That method finds
 * child views in two lazy stages, wires the click and quantity handlers once, then writes the
 * model's values into the views. A model without HasItem hides the content instead. The quantity
 * label is written only through QuantityValue: by the plus and minus buttons, by an order service
 * event, and on each binding.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Graphics.Drawables;

using MvvmCross;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.ChildViewModels;
using Ixrono.MvvmcrossEx.Core;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Android.Graphics;
using Android.Support.V7.Widget;

namespace Ixrono.App4Sales.Client.Droid.Controls
{
    public class CatalogTile : LinearLayout
    {
        private View _header;
        private View _footer;
        private LinearLayout _buttonFooter;
        private GlideImageView _thumbnailView;
        private TextView _priceLabel;
        private StockIndicatorControl _stockIndicator;
        private TextView _itemCodeLabel;
        private TextView _descriptionLabel;
        private TextView _quantityLabel;
        private TextView _buttonFooterLabel;
        private ImageButton _plusButton;
        private ImageButton _minusButton;
        private bool _isListview;
        private ItemViewModel _itemViewModel;
        private decimal? _quantityValue;

        /// <summary>
        /// Expression-bodied, so the service is resolved on every access rather than cached.
        /// </summary>
        private static ISettingsService _settingsService => Mvx.IoCProvider.Resolve<ISettingsService>();

        public CatalogTile(Context context, LayoutInflater inflater) : this(context, null, inflater, false) { }
        public CatalogTile(Context context, IAttributeSet attrs, LayoutInflater inflater, bool isListView) : base(context, attrs) 
        {
            _isListview = isListView;
            inflater.Inflate(isListView ? Resource.Layout.item_tile_column : Resource.Layout.item_tile, this);
        }

        public ItemViewModel ItemViewModel
        {
            get
            {
                return _itemViewModel;
            }
            set
            {
                _itemViewModel = value;

                // A null model, or one with a null Item, is stored but leaves the views showing
                // their previous content.
                if (_itemViewModel?.Item != null)
                {
                    InitializeControl();
                }
            }
        }
        protected decimal? QuantityValue 
        { 
            get
            {
                return _quantityValue;
            }
            // Needs _quantityLabel, which exists only after InitializeControl has bound a model
            // with HasItem. Null shows as 0, and "0.##" keeps up to two decimals: 3 gives "3", 2.5
            // gives "2.5", 1.237 gives "1.24".
            set
            {
                _quantityValue = value;
                _quantityLabel.Text = _quantityValue.GetValueOrDefault(0).ToString("0.##");
            }
        }

        private void InitializeControl()
        {
            // First stage, done once: the views needed both to show the row and to hide it.
            if (_header == null)
            {
                _header = this.FindViewById(Resource.Id.content);
                _footer = this.FindViewById(Resource.Id.footer);
                _buttonFooter = this.FindViewById<LinearLayout>(Resource.Id.buttonFooter);
                _itemCodeLabel = this.FindViewById<TextView>(Resource.Id.itemCode);
                _descriptionLabel = this.FindViewById<TextView>(Resource.Id.description);
            }

            if (!ItemViewModel.HasItem)
            {
                // Hide row.
                _header.Visibility = ViewStates.Gone;
                _itemCodeLabel.Visibility = ViewStates.Gone;
                _descriptionLabel.Visibility = ViewStates.Gone;
                _footer.Visibility = ViewStates.Gone;
                _buttonFooter.Visibility = ViewStates.Gone;
                return;
            }

            // The second stage and all handler wiring happen only on the first binding with
            // HasItem, so later bindings add no duplicate handlers. The handlers read the
            // ItemViewModel property when they fire, so they act on the model bound at that time.
            if (_thumbnailView == null)
            {
                _thumbnailView = this.FindViewById<GlideImageView>(Resource.Id.thumbnail);
                _priceLabel = this.FindViewById<TextView>(Resource.Id.price);
                _stockIndicator = this.FindViewById<StockIndicatorControl>(Resource.Id.stockIndicator);
                _quantityLabel = this.FindViewById<TextView>(Resource.Id.quantity);
                _plusButton = this.FindViewById<ImageButton>(Resource.Id.plus);
                _minusButton = this.FindViewById<ImageButton>(Resource.Id.minus);
                _buttonFooterLabel = this.FindViewById<TextView>(Resource.Id.buttonFooterAction);

                // Resizing runs once, using the parent tile count of the first model bound with an
                // item.
                if (!_isListview)
                    SetPlusMinusButtonSize();

                // One ClickHandler is shared by the tile click and the footer button.
                var clickHandler = new Handlers.ClickHandler();

                this.Click += (s, e) =>
                {
                    clickHandler.PreventDoubleClick(async () => { await ItemViewModel.ShowItemDetails(); });
                };

                _buttonFooter.Click += (s, e) =>
                {
                    clickHandler.PreventDoubleClick(async () => { await ItemViewModel.ShowAddToOrderPopup(); });
                };

                // Plus and minus skip the click handler, and the quantity returned by the view
                // model becomes the shown value.
                _plusButton.Click += async (s, e) => { QuantityValue = await ItemViewModel.UpdateQuantity(); };
                _minusButton.Click += async (s, e) => { QuantityValue = await ItemViewModel.SubstractQuantity(); };

                // One subscription per tile, which checks the item code of whichever model is
                // bound at that moment.
                Mvx.IoCProvider.Resolve<IOrderService>().ItemQuantityChanged += (sender, e) => 
                {
                    // The event argument is compared with the bound item code, so only a tile
                    // showing that item refreshes.
                    if (ItemViewModel.ItemCode == e)
                    {
                        QuantityValue = ItemViewModel.GetQuantity();
                    }
                };
            }

            // Made visible again because an earlier binding without an item may have hidden them.
            _header.Visibility = ViewStates.Visible;
            _itemCodeLabel.Visibility = ViewStates.Visible;
            _descriptionLabel.Visibility = ViewStates.Visible;
            _footer.Visibility = ItemViewModel.PlusMinusButtonsVisible ? ViewStates.Visible : ViewStates.Gone;
            _buttonFooter.Visibility = ItemViewModel.MultiOrderTypesButtonVisible ? ViewStates.Visible : ViewStates.Gone;
            _stockIndicator.Visibility = _settingsService.CatalogSettings.StockIndicatorVisibleInCatalog ? ViewStates.Visible : ViewStates.Gone;
            _priceLabel.Visibility = _settingsService.CatalogSettings.HidePricesInCatalog ? ViewStates.Gone : ViewStates.Visible;

            // Set before ImageUrl, because that setter starts loading at once and uses these
            // sizes. While the tile is unmeasured they are 0, and no size override is applied.
            _thumbnailView.FixedWidth = this.MeasuredWidth;
            _thumbnailView.FixedHeight = this.MeasuredHeight;

            _thumbnailView.ImageUrl = ItemViewModel.ImageUrl;
            _buttonFooterLabel.Text = "OrderAction".Translate();
            _priceLabel.Text = ItemViewModel.DisplayPrice;
            _stockIndicator.Value = ItemViewModel.StockIndicator;
            _itemCodeLabel.Text = ItemViewModel.ItemCode;
            _descriptionLabel.Text = ItemViewModel.Description;
            QuantityValue = ItemViewModel.GetQuantity();
        }

        /// <summary>
        /// Scales the button layout sizes by a factor. A tablet with one tile uses 1.2 in landscape
        /// or 1.25 in portrait, and a tablet with two tiles in portrait uses 1.2. A phone with one
        /// tile in portrait uses 1.25, and every other case uses 1.
        /// </summary>
        private void SetPlusMinusButtonSize()
        {
            double factor = 1;
            var service = Mvx.IoCProvider.Resolve<IA4SClientService>();

            if (service.IsTablet)
            {
                if (ItemViewModel.ParentViewModel.NumberOfTiles == 1)
                {
                    factor = service.IsLandscape ? 1.2 : 1.25;
                }
                else if (ItemViewModel.ParentViewModel.NumberOfTiles == 2 && !service.IsLandscape)
                {
                    factor = 1.2;
                }
            }
            else
            {
                if (ItemViewModel.ParentViewModel.NumberOfTiles == 1 && !service.IsLandscape)
                {
                    factor = 1.25;
                }
            }

            // The cast truncates, so a 42-pixel height times 1.25 gives 52.
            _plusButton.LayoutParameters.Height = (int)(_plusButton.LayoutParameters.Height * factor);
            _plusButton.LayoutParameters.Width = (int)(_plusButton.LayoutParameters.Width * factor);

            _minusButton.LayoutParameters.Height = (int)(_minusButton.LayoutParameters.Height * factor);
            _minusButton.LayoutParameters.Width = (int)(_minusButton.LayoutParameters.Width * factor);
        }
    }
}
