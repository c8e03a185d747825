/*
 * Builds the two tabs of a scan screen by position: tab 0 gets an item-details fragment and tab 1
 * a stock fragment. Each fragment gets the view model stored in the matching entry of Fragments.
 */
using Android.Content;
using Android.Support.V4.App;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Fragments;
using System.Collections.Generic;
using System.Linq;

namespace Ixrono.App4Sales.Client.Droid.Adapters
{
    public class CameraScanStateAdapter : BaseFragmentStateAdapter
    {
        public CameraScanStateAdapter(Context context, FragmentManager fragmentManager, IEnumerable<FragmentInfo> fragments)
        : base(context, fragmentManager, fragments)
        {
        }

        public override Fragment GetItem(int position)
        {
            var fragmentInfo = Fragments.ElementAt(position);

            switch (position)
            {
                case 0:
                    return new ItemDetailsScanFragment()
                    {
                        ViewModel = fragmentInfo.ViewModel as ItemDetailsScanViewModel
                    };

                case 1:
                    return new ItemStockFragment()
                    {
                        ViewModel = fragmentInfo.ViewModel as ItemStockScanViewModel
                    };

                // Positions 2 and up go to the base, which throws.
                default:

                    return base.GetItem(position);
            }
        }
    }
}
