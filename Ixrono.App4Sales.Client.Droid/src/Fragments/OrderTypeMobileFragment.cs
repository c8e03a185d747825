/*
 * Mobile variant of the order-line list, with no header row. Refresh creates the adapter on first
 * use with the view model's headers, and later only resets its source. It then redraws backgrounds
 * and finishes the action mode.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.App4Sales.Client.Droid.Extensions;
using Ixrono.App4Sales.Client.Droid.Adapters;

namespace Ixrono.App4Sales.Client.Droid.Fragments
{
    public class OrderTypeMobileFragment : OrderTypeFragmentBase<OrderTypeMobileViewModel, OrderRowMobileRecyclerAdapter>
    {
        public OrderTypeMobileFragment() : base(Resource.Layout.frag_cataloglines_mobile) { }

        protected override void Refresh()
        {
            // Unlike the tablet fragment, header widths are not adjusted here.
            if (ViewModel != null && Adapter == null)
            {
                Adapter = new OrderRowMobileRecyclerAdapter(OrderLines, ViewModel.Headers, ViewModel, ActionModeHandler);
                OrderLinesLayout.SetAdapter(Adapter);
            }
            else
                Adapter.SetSource(OrderLines);

            Adapter.RedrawBackground();
            ActionModeHandler.Finish(true);
        }
    }

}
