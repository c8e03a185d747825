/*
 * Synchronization activity for a SynchronizationViewModel with a SynchronizationViewModelRequest
 * and a bool result. It applies its bindings, then sets its layout.
 */
using Android.App;
using Android.OS;
using Android.Views;

using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity]
    public class SynchronizationView : ViewBase<SynchronizationView, SynchronizationViewModel, SynchronizationViewModelRequest, bool>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            BindingSet.Apply();

            SetContentView(Resource.Layout.SynchronizationView);
            // Keeps the display awake for as long as this window is showing.
            Window.AddFlags(WindowManagerFlags.KeepScreenOn);
        }
    }
}
