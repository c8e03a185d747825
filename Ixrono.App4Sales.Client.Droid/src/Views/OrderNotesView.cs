/*
 * Shows the order notes in an activity with a transparent theme; unlike the other views, it gives
 * no layout to the base constructor and sets its layout itself after base creation.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.MvvmcrossEx.Core.Extensions;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    /// <summary>
    /// Exposes properties and operations of the OrderNotes view.
    /// </summary>
    [Activity(Theme = "@style/Theme.Transparent")]
    public class OrderNotesView : ViewBase<OrderNotesView, OrderNotesViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.OrderNotes);
        }       
    }
}
