/*
 * Fragment that inflates the orders list layout with bindings and adds a divider between the rows
 * of its RecyclerView.
 */
using Android.OS;
using Android.Views;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Controls;

namespace Ixrono.App4Sales.Client.Droid.Fragments
{
    public class OrdersListFragment : MvxFragment<OrdersListViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            this.EnsureBindingContextIsSet();
            var view = this.BindingInflate(Resource.Layout.fragment_orders_list, null);

            var recyclerView = view.FindViewById<MvxRecyclerView>(Resource.Id.RecyclerView);
            // When the layout has no RecyclerView with this id, the view is returned without a
            // divider.
            if (recyclerView == null)
                return view;

            recyclerView.AddItemDecoration(new RecyclerViewDivider(this.Context));

            return view;
        }
    }
}
