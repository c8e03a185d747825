/*
 * Android activity with a transparent theme. It presents the OrderChangeDeliveryAddressView layout
 * for an OrderChangeDeliveryAddressViewModel, setting the content once base creation has finished.
 */
using Android.App;
using Android.OS;
using MvvmCross.Platforms.Android.Views;
using Ixrono.App4Sales.Client.Core.ViewModels;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity(Theme = "@style/Theme.Transparent")]
    public class OrderChangeDeliveryAddressView : ViewBase<OrderChangeDeliveryAddressView, OrderChangeDeliveryAddressViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.OrderChangeDeliveryAddressView);
        }
    }
}
