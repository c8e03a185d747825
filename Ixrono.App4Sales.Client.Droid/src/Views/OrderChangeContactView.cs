/*
 * Android activity with a transparent theme. It presents the OrderChangeContactView layout bound
 * to an OrderChangeContactViewModel, setting the content right after base creation.
 */
using Android.App;
using Android.OS;
using MvvmCross.Platforms.Android.Views;
using Ixrono.App4Sales.Client.Core.ViewModels;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity(Theme = "@style/Theme.Transparent")]
    public class OrderChangeContactView : ViewBase<OrderChangeContactView, OrderChangeContactViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.OrderChangeContactView);
        }
    }
}
