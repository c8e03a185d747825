/*
 * Lock screen activity with a transparent theme. After base creation it only sets the
 * lock_app4sales layout, using LockApp4SalesViewModel as its view model.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Views;
using Ixrono.App4Sales.Client.Core.ViewModels;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity(Theme = "@style/Theme.Transparent")]
    public class LockApp4SalesView : ViewBase<LockApp4SalesView, LockApp4SalesViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.lock_app4sales);

        }
        
    }
}
