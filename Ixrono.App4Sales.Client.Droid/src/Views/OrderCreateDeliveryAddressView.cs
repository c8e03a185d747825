/*
 * Android activity with a transparent theme. It presents the OrderCreateDeliveryAddressView layout
 * for an OrderCreateDeliveryAddressViewModel, setting the content in OnCreate once the base class
 * has done its own creation.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using MvvmCross.Platforms.Android.Views;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Controls;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity(Theme = "@style/Theme.Transparent")]
    public class OrderCreateDeliveryAddressView : ViewBase<OrderCreateDeliveryAddressView, OrderCreateDeliveryAddressViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.OrderCreateDeliveryAddressView);
        }
    }
}
