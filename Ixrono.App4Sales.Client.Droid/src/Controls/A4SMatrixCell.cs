/*
 * Draws one matrix cell for an Item: its price, its stock and either its ordered quantity or, when
 * the view model adds items through a popup, an add-to-basket icon. All cells share one
 * MatrixViewModel. A cell repaints its background on SelectionChanged, reloads its quantity on
 * QuantityChanged, and reports its own changes through RaiseQuantityChanged. It also relays the
 * app-wide order service's ItemQuantityChanged into the view model for its item code; it
 * subscribes in the constructor and on each attach, and unsubscribes on detach. Assigning Item
 * redraws the whole cell, and a null Item renders an empty right-edge cell.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using System;
using Ixrono.App4Sales.Client.Models;
using Android.Views;
using Ixrono.App4Sales.Client.Core.ViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Ixrono.MvvmcrossEx.Core.Extensions;
using MvvmCross;

namespace Ixrono.App4Sales.Client.Droid.Controls
{

    public class A4SMatrixCell : LinearLayout
    {
        MatrixViewModel _viewModel;
        /// <summary>
        /// Last quantity passed to SetQuantity, kept alongside the text shown.
        /// </summary>
        decimal? _quantity;

        View _separator;
        TextView _quantityField;
        TextView _salesPriceField;
        TextView _stockField;
        ImageView _infoButton;
        ImageView _addToBasketButton;

        Item _item;
        /// <summary>
        /// Held in a field so the attach and detach overrides can remove exactly this delegate.
        /// </summary>
        EventHandler<string> _itemQuantityChanged;

        public A4SMatrixCell(Context context, LayoutInflater inflater, MatrixViewModel parent) : this(context, null, inflater, parent)
        {

        }

        public A4SMatrixCell(Context context, IAttributeSet attrs, LayoutInflater inflater, MatrixViewModel viewModel) : base(context, attrs)
        {
            FocusableInTouchMode = true;
            inflater.Inflate(Resource.Layout.MatrixCell, this);
            _viewModel = viewModel;

            _viewModel.SelectionChanged += (List<Item> selectedItems, decimal? quantity) =>
            {
                // Empty cells fall back to the right-edge template, matching what LoadValues
                // paints for them.
                if (Item != null && selectedItems.Contains(Item))
                {
                    SetBackgroundResource(Resource.Drawable.matrixCellSelectedBackgroundTemplate);
                }
                else
                {
                    SetBackgroundResource(Item == null ? Resource.Drawable.matrixCellRightTemplate : Resource.Drawable.matrixCellBackgroundTemplate);
                }
            };

            _viewModel.QuantityChanged += (List<Item> items, decimal? quantity) =>
            {
                // Matches on matrix child and header ids rather than object identity, so another
                // Item instance at the same position still refreshes this cell.
                if (Item != null && items.Any(x => x.MatrixChildId == Item.MatrixChildId && x.MatrixHeaderId == Item.MatrixHeaderId))
                {
                    // A null quantity in the event makes the cell re-read its own quantity from
                    // the order service.
                    if (quantity == null)
                    {
                        quantity = _viewModel.OrderService.GetQuantity(Item);
                    }
                    // Passing false keeps this refresh from calling RaiseQuantityChanged again.
                    SetQuantity(quantity, false);
                }
            };

            _itemQuantityChanged = (sender, e) =>
            {
                // The order service identifies items by code, so only a cell whose item has that
                // code forwards the change.
                if (Item != null && Item.ItemCode == e)
                {
                    _viewModel.RaiseQuantityChanged(Item);
                }
            };
            // This subscription is removed and re-added in OnAttachedToWindow, which keeps it at
            // one subscription.
            Mvx.IoCProvider.Resolve<Core.Interfaces.IOrderService>().ItemQuantityChanged += _itemQuantityChanged;

            _separator = FindViewById<View>(Resource.Id.LeftBorder);
            _quantityField = FindViewById<TextView>(Resource.Id.Quantity);
            _salesPriceField = FindViewById<TextView>(Resource.Id.SalesPrice);
            _stockField = FindViewById<TextView>(Resource.Id.Stock);

            _infoButton = FindViewById<ImageView>(Resource.Id.infoButton); 
            _addToBasketButton = FindViewById<ImageView>(Resource.Id.addToBasketButton);

            this.LongClick += (object sender, LongClickEventArgs e) =>
            {
                OnLongClick();
            };

            Click += (sender, e) =>
            {
                OnClick();
            };

        }      

        public Item Item
        {
            get
            {
                return _item;
            }
            set
            {
                _item = value;
                LoadValues();
            }
        }

        /// <summary>
        /// Click and long click use the default true; loading and event-driven refreshes pass
        /// false.
        /// </summary>
        public void SetQuantity(decimal? value, bool raisePropertyChanged = true)
        {
            _quantity = value;
            // "N0" rounds away the decimals and adds group separators, and null shows as 0; for
            // example, 1234.6 shows as "1,235" under an English culture.
            _quantityField.Text = _quantity.GetValueOrDefault(0).ToString("N0");
            if (raisePropertyChanged)
            {
                _viewModel.RaiseQuantityChanged(Item);
            }
        }

        public void InfoButtonClicked()
        {
            // Does nothing on an empty cell.
            if (Item != null)
            {
                _viewModel.OpenItemDetails(Item);
            }
        }

        void LoadValues()
        {
            // An empty cell hides all its content and uses the right-edge background.
            if (Item == null)
            {
                _separator.Visibility = ViewStates.Gone;
                _salesPriceField.Visibility = ViewStates.Gone;
                _stockField.Visibility = ViewStates.Gone;
                _quantityField.Visibility = ViewStates.Gone;
                _infoButton.Visibility = ViewStates.Gone;
                _addToBasketButton.Visibility = ViewStates.Gone;
                SetBackgroundResource(Resource.Drawable.matrixCellRightTemplate);
            }
            else
            {
                _separator.Visibility = ViewStates.Visible;
                _salesPriceField.Visibility = ViewStates.Visible;
                _stockField.Visibility = ViewStates.Visible;
                _infoButton.Visibility = ViewStates.Visible;

                // Popup mode shows the basket icon instead of the quantity, because OnClick then
                // opens the popup rather than updating the quantity.
                if (_viewModel.ShowPopupWhenAddingItemToOrder)
                {
                    _quantityField.Visibility = ViewStates.Gone;
                    _addToBasketButton.Visibility = ViewStates.Visible;
                }
                else
                {
                    _quantityField.Visibility = ViewStates.Visible;
                    _addToBasketButton.Visibility = ViewStates.Gone;
                }

                SetBackgroundResource(_viewModel.IsSelected(Item) ? Resource.Drawable.matrixCellSelectedBackgroundTemplate : Resource.Drawable.matrixCellBackgroundTemplate);
                _salesPriceField.Text = $"{_viewModel.OrderService.CurrencySymbol} {_viewModel.ItemService.GetDisplayPrice(Item, true).ToString("N2")}";
                // SetStock runs after the visibility block above and overrides what it set for the
                // stock field and separator.
                SetStock();
                // Loading is not a change, so the quantity is shown without calling
                // RaiseQuantityChanged.
                SetQuantity(_viewModel.OrderService.GetQuantity(Item), false);
            }
        }

        void SetStock()
        {
            _stockField.Visibility = _viewModel.CatalogSettings.ShowStock ? ViewStates.Visible : ViewStates.Gone;
            _separator.Visibility = _viewModel.CatalogSettings.ShowStock ? ViewStates.Visible : ViewStates.Gone;

            if (_viewModel.CatalogSettings.ShowStock)
            {
                // With ShowStockAmount the raw stock number is shown; otherwise a translated Yes
                // or No, with a null stock counted as 0 and so shown as No.
                if (_viewModel.CatalogSettings.ShowStockAmount)
                {
                    _stockField.Text = $"{(Item.LastAvailableStock ?? 0m)}";
                }
                else
                {
                    _stockField.Text = (Item.LastAvailableStock ?? 0m) > 0 ? "Yes".Translate() : "No".Translate();
                }
            }
        }

        /// <summary>
        /// Runs unawaited from the Click handler. It selects the item first, then either opens the
        /// add-to-order popup or shows and reports the quantity the order service returns after
        /// updating it.
        /// </summary>
        async Task OnClick()
        {
            if (Item != null)
            {
                _viewModel.SetSelectedItem(Item);
                if (_viewModel.ShowPopupWhenAddingItemToOrder)
                {
                    _viewModel.ShowAddToOrderPopup(Item);
                }
                else
                {
                    SetQuantity(await _viewModel.OrderService.UpdateQuantity(Item));
                }
            }
        }

        void OnLongClick()
        {
            if (Item != null)
            {
                // Removes the order line, then shows 0 and reports the change through
                // RaiseQuantityChanged.
                _viewModel.RemoveOrderLineForItem(Item);
                SetQuantity(0);
            }
        }

        /// <summary>
        /// The app-wide order service outlives the cell, so the cell listens to it only while it is
        /// shown.
        /// </summary>
        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            // Removing first makes repeated attaches, together with the constructor's
            // subscription, add up to one handler.
            Mvx.IoCProvider.Resolve<Core.Interfaces.IOrderService>().ItemQuantityChanged -= _itemQuantityChanged;
            Mvx.IoCProvider.Resolve<Core.Interfaces.IOrderService>().ItemQuantityChanged += _itemQuantityChanged;
        }

        protected override void OnDetachedFromWindow()
        {
            // Unsubscribing before the base call drops the order service's hold on this cell
            // through this delegate.
            Mvx.IoCProvider.Resolve<Core.Interfaces.IOrderService>().ItemQuantityChanged -= _itemQuantityChanged;
            base.OnDetachedFromWindow();
        }
    }

}
