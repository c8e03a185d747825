/*
 * Pager adapter in which every tab shows an orders-list fragment. Each position gets a new
 * fragment bound to its entry's view model, so the tabs differ only in view model and title.
 */
using Android.Content;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Fragments;
using System.Collections.Generic;
using System.Linq;

namespace Ixrono.App4Sales.Client.Droid.Adapters
{
    public class StoredOrdersStateAdapter : BaseFragmentStateAdapter
    {
        public StoredOrdersStateAdapter(Context context, FragmentManager fragmentManager, IEnumerable<FragmentInfo> fragments)
        : base(context, fragmentManager, fragments)
        {
        }

        public override Fragment GetItem(int position)
        {
            var fragmentInfo = Fragments.ElementAt(position);

            return new OrdersListFragment()
            {
                ViewModel = fragmentInfo.ViewModel as OrdersListViewModel
            };
        }
    }
}
