/*
 * Registration activity: after base creation it sets the registration layout, using
 * RegistrationViewModel as its view model.
 */
using Android.App;
using Android.OS;
using Ixrono.App4Sales.Client.Core.ViewModels;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity()]
    public class RegistrationView : ViewBase<RegistrationView, RegistrationViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.registration);
        }
    }
}
