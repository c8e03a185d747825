/*
 * Lets the user edit the order discount. The current OrderDiscount is written into a decimal text
 * field, and the apply button writes the parsed value back to the view model and closes it.
 */
using Android.App;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Controls;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity(Theme = "@style/Theme.TransparentFull")]
    public class OrderOptionsView : ViewBase<OrderOptionsView, OrderOptionsViewModel>
    {

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.view_orders_orderoptions);

            var discountField = FindViewById<A4SDecimalEditText>(Resource.Id.orderDiscount);
            // The field is filled once here and is not bound, with two decimals, so 12.5 shows as
            // 12.50.
            discountField.Text = string.Format("{0:0.00}", ViewModel.OrderDiscount);

            var applyDisountButton = FindViewById<A4SButton>(Resource.Id.updateDiscountButton);
            applyDisountButton.A4SClick += (sender, e) =>
            {
                // Empty or unparsable text sets the discount to 0 instead of keeping the old
                // value.
                ViewModel.OrderDiscount = decimal.TryParse(discountField.Text, out decimal result) ? result : 0;
                ViewModel.Close();
            };

        }
    }
}
