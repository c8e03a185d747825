/*
 * Hosts the restore-order screen in a transparent theme and only sets its layout. Its generic base
 * takes RestoreOrderViewModelRequest and bool as type arguments.
 */
using Android.App;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity(Theme = "@style/Theme.Transparent")]
    public class RestoreOrderView : ViewBase<RestoreOrderView, RestoreOrderViewModel, RestoreOrderViewModelRequest, bool>
    {
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.view_orders_restoreorder);
        }
    }
}
