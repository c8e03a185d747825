/*
 * Lists administrations in a recycler view whose layout is handed to the base class. A divider is
 * added between rows when the layout contains the recycler view.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.Widget;
using MvvmCross.Droid.Support.V7.RecyclerView;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Controls;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity]
    public class AdministrationsView : ViewBase<AdministrationsView, AdministrationsViewModel>
    {
        public AdministrationsView() : base(Resource.Layout.view_administrations) { }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            FindViewById<MvxRecyclerView>(Resource.Id.recyclerView)?.AddItemDecoration(new RecyclerViewDivider(this));
        }
    }
}
