/*
 * Lists new customers that are stored offline so one can be selected. The layout goes to the base
 * constructor, not to SetContentView. After base creation the list gets a row divider, which is
 * skipped when the layout has no such list.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Logger = Ixrono.App4Sales.Client.Core.Logger;
using Ixrono.App4Sales.Client.Droid.Controls;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity()]
    public class OfflineNewCustomersView : ViewBase<OfflineNewCustomersView, OfflineNewCustomersViewModel>
    {
        public OfflineNewCustomersView() : base(Resource.Layout.new_customer_offline_selection)
        {
        }
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            var searchList = FindViewById<MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerView>(Resource.Id.offlineCustomerList);
            searchList?.AddItemDecoration(new RecyclerViewDivider(this));
        }
    }
}
