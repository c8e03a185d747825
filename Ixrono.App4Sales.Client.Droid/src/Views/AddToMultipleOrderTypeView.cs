/*
 * Shows a transparent-themed screen for an Item with Cancel and Done buttons. Done asks the view
 * model to add, then both buttons leave the screen through the back action.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using System;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Models;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity(Theme = "@style/Theme.Transparent")]
    public class AddToMultipleOrderTypeView : ViewBase<AddToMultipleOrderTypeView, AddToMultipleOrderTypeViewModel, Item, bool>
    {
        private Button _cancelButton;
        private Button _doneButton;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // The layout must be set before the button lookups below, since FindViewById searches
            // only the current content view.
            SetContentView(Resource.Layout.view_add_to_multiple_order_type);

            _cancelButton = FindViewById<Button>(Resource.Id.cancelButton);
            _cancelButton.Click += cancelButton_Click;

            _doneButton = FindViewById<Button>(Resource.Id.doneButton);
            _doneButton.Click += doneButton_Click;
        }

        private void doneButton_Click(object sender, EventArgs e)
        {
            ViewModel.Add();
            OnBackPressed();
        }
        private void cancelButton_Click(object sender, EventArgs e)
        {
            OnBackPressed();
        }
    }
}
