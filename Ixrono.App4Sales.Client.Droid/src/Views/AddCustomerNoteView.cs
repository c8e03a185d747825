/*
 * Lets the user choose the date for a new customer note. The text field and the icon both open a
 * date picker, and the chosen day is written to the view model and shown again in the text field.
 */
using Android.App;
using Android.OS;
using MvvmCross.Platforms.Android.Views;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Fragments;
using Ixrono.App4Sales.Client.Models;
using System;

using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity(Theme = "@style/Theme.Transparent", WindowSoftInputMode = SoftInput.AdjustPan)]
    public class AddCustomerNoteView : ViewBase<AddCustomerNoteView, AddCustomerNoteViewModel, Customer, bool>
    {
        private TextView _orderDateText;
        private ImageView _orderDateIcon;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.add_customer_note);

            _orderDateText = FindViewById<TextView>(Resource.Id.tvDate);
            _orderDateText.Click += ShowOrderDatePicker;
            _orderDateIcon = FindViewById<ImageView>(Resource.Id.orderDateIcon);
            _orderDateIcon.Click += ShowOrderDatePicker;

            RefreshOrderDate();
        }

        /// <summary>
        /// Shows the view model date in the culture's short date format. While the model date is
        /// still DateTime.MinValue it shows today instead, but today is only displayed and is not
        /// stored in the model.
        /// </summary>
        private void RefreshOrderDate()
        {
            _orderDateText.Text = ViewModel.Date == DateTime.MinValue ? DateTime.Now.ToString("d") : ViewModel.Date.ToString("d");
        }

        private void ShowOrderDatePicker(object sender, System.EventArgs e)
        {
            var fragment = new DatePickerFragment(ViewModel.Date, date =>
            {
                // Only the day part is kept, so a pick carrying 14:30 is stored as midnight of
                // that day before the text is redrawn.
                ViewModel.Date = date.Date;
                RefreshOrderDate();
            });
            fragment.Show(FragmentManager, DatePickerFragment.TAG);
        }
    }
}
