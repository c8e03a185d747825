/*
 * Shows a form for the price, discount and delivery date of an order line, and hands the values to
 * the view model when the done button is clicked. The abstract base does the work. OnCreate
 * inflates the layout named by LayoutId, fills the fields from the view model, and wires the done
 * button and the date picker. Add parses the fields back into the view model before calling its
 * Add. The date text follows ViewModel.DeliveryDate through RefreshDeliveryDate, and configuration
 * changes rewire handlers without re-inflating the layout.
 */
using MvvmCross;
using MvvmCross.Droid.Support.V4;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Android.App;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Content.PM;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Android.Content.Res;
using System;
using Android.OS;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;
using Ixrono.App4Sales.Client.Droid.Extensions;
using Ixrono.App4Sales.Client.Droid.Controls;
using Ixrono.App4Sales.Client.Droid.Fragments;
using Ixrono.App4Sales.Client.Models;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity(Theme = "@style/Theme.Transparent", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class AddToOrderView : AddToOrderViewBase<AddToOrderView, AddToOrderViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            // This must be set before base.OnCreate, because the base class inflates LayoutId
            // there; a value set afterwards does not change the shown layout.
            LayoutId = Resource.Layout.AddToOrderView;
            base.OnCreate(bundle);
        }
    }

    public abstract class AddToOrderViewBase<TContext, TViewModel> : ViewBase<TContext, TViewModel, AddToOrderViewModelRequest, bool>
        where TContext : ViewBase<TContext, TViewModel, AddToOrderViewModelRequest, bool>
        where TViewModel : A4SViewModelBase<AddToOrderViewModelRequest>, IEditOrderLineViewModel
    {
        private A4SDecimalEditText _priceField;
        private A4SDecimalEditText _discountField;
        private TextView _orderDateText;
        private ImageView _orderDateIcon;
        private A4SButton _doneButton;

        /// <summary>
        /// Derived activities may assign another layout before base.OnCreate. That layout must
        /// contain every id looked up below, except priceValue and quantityField, which may be
        /// missing.
        /// </summary>
        protected int LayoutId { get; set; } = Resource.Layout.AddToOrderView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(LayoutId);

            var priceLabel = FindViewById<TextView>(Resource.Id.priceValue);
            if(priceLabel!=null)
                priceLabel.Text = string.Format("{0:0.00}", ViewModel.PriceReadOnly);

            _priceField = FindViewById<A4SDecimalEditText>(Resource.Id.priceField);
            // Values show two decimals, so 12.5 becomes 12.50; a null price leaves the field
            // empty.
            _priceField.Text = ViewModel.DisplayPrice.HasValue ? string.Format("{0:0.00}", ViewModel.DisplayPrice) : "";

            _discountField = FindViewById<A4SDecimalEditText>(Resource.Id.discountField); 
            _discountField.Text = ViewModel.Discount.HasValue ? string.Format("{0:0.00}", ViewModel.Discount) : "";

            _doneButton = FindViewById<A4SButton>(Resource.Id.doneButton);
            _doneButton.A4SClick += Add;

            InitializeDatePicker();

            var quantityField = FindViewById<EditText>(Resource.Id.quantityField);
            quantityField?.RequestFocus();
        }
        
        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            InitializeDatePicker();
            // Removing before adding keeps exactly one subscription, so a click never runs Add
            // twice.
            _doneButton.A4SClick -= Add;
            _doneButton.A4SClick += Add;
        }

        private void Add(object sender, EventArgs e)
        {
            // Text that does not parse in the current culture, including an empty field, stores
            // null instead of keeping the old value.
            ViewModel.DisplayPrice = decimal.TryParse(_priceField.Text, out decimal result) ? result : (decimal?)null;
            ViewModel.Discount = decimal.TryParse(_discountField.Text, out result) ? result : (decimal?)null;

            ViewModel.Add();
        }

        private void InitializeDatePicker()
        {
            // The fields are null on the first call. Later calls detach the old handlers first, so
            // repeated calls don't stack them.
            if (_orderDateText != null)
            {
                _orderDateText.Click -= ShowOrderDatePicker;
                _orderDateIcon.Click -= ShowOrderDatePicker;
            }
            _orderDateText = FindViewById<TextView>(Resource.Id.orderDateText);
            _orderDateText.Click += ShowOrderDatePicker;
            _orderDateIcon = FindViewById<ImageView>(Resource.Id.orderDateIcon);
            _orderDateIcon.Click += ShowOrderDatePicker;

            RefreshDeliveryDate();
        }

        private void ShowOrderDatePicker(object sender, EventArgs e)
        {
            new DatePickerFragment(ViewModel.DeliveryDate, val =>
            {
                // Only the date part is kept, which drops any time of day.
                ViewModel.DeliveryDate = val.Date;
                RefreshDeliveryDate();
            }).Show(FragmentManager, DatePickerFragment.TAG);
        }

        private void RefreshDeliveryDate()
        {
            // Uses the short date pattern of the current culture; a null delivery date clears the
            // text.
            _orderDateText.Text = ViewModel.DeliveryDate?.ToString("d");
        }
    }
}
