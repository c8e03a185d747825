/*
 * Main activity built from the Main layout. On creation it asks for storage permission with
 * request code 1, and it shows the AccessDeniedAll error when any requested permission comes back
 * not granted. The addition and footer images are loaded by URL from the view model with no disk
 * or memory caching, both on creation and again on restart, so the current URLs show when the
 * activity returns. The profile image is set in the same pass.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using Com.Bumptech.Glide.Load.Engine;
using Com.Bumptech.Glide.Request;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.ViewModels;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Extensions;
using Ixrono.MvvmcrossEx.Core.Extensions;
using static Android.Support.V4.Widget.DrawerLayout;
using static Android.Views.View;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity]
    public class MainView : ViewBase<MainView, MainViewModel>
    {
        public MainView() : base(Resource.Layout.Main) { }

        protected override void OnCreate(global::Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            GrantPermissions(new[] { Manifest.Permission.WriteExternalStorage }, 1);
            LoadImages();
        }

        protected override void OnRestart()
        {
            base.OnRestart();

            LoadImages();
        }

        private void LoadImages()
        {
            var additionImage = FindViewById<ImageView>(Resource.Id.menu_addition_image_left);
            var footerImage = FindViewById<ImageView>(Resource.Id.footer_bottom_image);

            var requestOptions = new RequestOptions()
                .InvokeDiskCacheStrategy(DiskCacheStrategy.None).SkipMemoryCache(true);

            this.LoadImage(ViewModel.AdditionUrl, additionImage, requestOptions);
            this.LoadImage(ViewModel.FooterUrl, footerImage, requestOptions);
            this.SetProfileImage();
        }


        /// <summary>
        /// The request counts as granted only when every result is Granted. Because isGranted
        /// starts false, an empty result array, as Android returns when the request is interrupted,
        /// also shows the error. For example, [Granted, Denied] sets true, then false, then breaks,
        /// so the error appears.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            if (requestCode == 1)
            {
                var isGranted = false;
                foreach (var result in grantResults)
                {
                    isGranted = result == Permission.Granted;
                    if (!isGranted) break;
                }

                if (!isGranted)
                {
                    ViewModel.ShowError("AccessDeniedAll".Translate());
                }
            }
        }

        public override void OnBackPressed()
        {
            if (DrawerLayout != null && DrawerLayout.IsDrawerOpen((int)GravityFlags.Start))
            {
                DrawerLayout.CloseDrawer((int)GravityFlags.Start);
            }
        }
    }
}
