/*
 * Edits several order lines on a transparent screen built by the shared add-to-order base class.
 * LayoutId is set before base.OnCreate, so it is already set when the base call runs.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Ixrono.App4Sales.Client.Core.ViewModels;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity(Theme = "@style/Theme.Transparent", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class EditMultiOrderLinesView : AddToOrderViewBase<EditMultiOrderLinesView, EditMultiOrderLinesViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            LayoutId = Resource.Layout.view_edit_multi_order_lines;
            base.OnCreate(bundle);
        }
    }
}
