/*
 * Login activity with an authenticate button and a demo-server button. On creation, if write
 * access to external storage is denied, it passes that permission plus coarse and fine location to
 * GrantPermissions with request code 1. Because the permission result callback does nothing, each
 * button re-checks storage permission when clicked and, while it is still denied, shows the
 * translated AccessDeniedAll error instead of proceeding.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Widget;
using MvvmCross;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Extensions;
using Ixrono.MvvmcrossEx.Core.Extensions;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity]
    public class LoginView : ViewBase<LoginView, LoginViewModel>
    {
        protected override void OnCreate(global::Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.Login);

            // Location permissions are requested only together with storage; if storage is already
            // granted, location isn't asked for here even when it is missing.
            if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.WriteExternalStorage) == Permission.Denied)
            {
                GrantPermissions(new[]
                {
                    Manifest.Permission.WriteExternalStorage,
                    Manifest.Permission.AccessCoarseLocation,
                    Manifest.Permission.AccessFineLocation
                }, 1);
            }

            var authButton = this.FindViewById<Button>(Resource.Id.login_auth);
            var demoButton = this.FindViewById<Button>(Resource.Id.login_demo);

            authButton.Click += (sender, e) =>
            {
                if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.WriteExternalStorage) == Permission.Denied)
                {
                    ViewModel.ShowError("AccessDeniedAll".Translate());
                }
                else
                {
                    ViewModel.Authenticate();
                }
            };

            demoButton.Click += (sender, e) =>
            {
                if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.WriteExternalStorage) == Permission.Denied)
                {
                    ViewModel.ShowError("AccessDeniedAll".Translate());
                }
                else
                {
                    ViewModel.UseDemoServer();
                }
            };
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Empty override, remember to check for all permissions before any actions takes place.
        }
    }
}
