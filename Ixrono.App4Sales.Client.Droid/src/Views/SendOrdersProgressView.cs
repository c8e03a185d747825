/*
 * Shows progress for sending a list of stored orders on a transparent full-screen theme. The
 * layout is set in OnCreate after the base call, and a divider goes between rows when the recycler
 * view exists.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.Widget;
using MvvmCross.Droid.Support.V7.RecyclerView;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Core.Models;
using System.Collections.Generic;
using Ixrono.App4Sales.Client.Droid.Controls;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity(Theme = "@style/Theme.TransparentFull")]
    public class SendOrdersProgressView : ViewBase<SendOrdersProgressView, SendOrdersProgressViewModel, List<StoredOrder>, bool>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.view_send_orders_progress);

            FindViewById<MvxRecyclerView>(Resource.Id.recyclerView)?.AddItemDecoration(new RecyclerViewDivider(this));
        }
    }
}
