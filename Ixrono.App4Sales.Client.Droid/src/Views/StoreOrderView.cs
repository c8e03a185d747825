/*
 * Hosts the store-order screen in a transparent theme, with a generic base taking Order and bool
 * as type arguments. OnCreate only loads its layout after the base setup.
 */
using Android.App;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Core.ViewModels;

namespace Ixrono.App4Sales.Client.Droid.Views
{

    [Activity(Theme = "@style/Theme.Transparent")]
    public class StoreOrderView : ViewBase<StoreOrderView, StoreOrderViewModel, Order, bool>
    {
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.view_orders_storeorder);
        }
    }
}
