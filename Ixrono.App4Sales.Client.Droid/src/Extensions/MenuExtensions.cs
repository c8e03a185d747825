/*
 * Builds the shared drawer frame around an activity's own layout and fills in the toolbar logo.
 * SetMenuContentView binds the activity's layout into a FrameLayout and puts it, with the app bar
 * menu layout, in a new DrawerLayout. It makes that the content view, then sets up the profile
 * image, toolbar, action bar and drawer toggle in that order. SetProfileImage can find its image
 * view only after the content view is in place.
 */
using System;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Com.Bumptech.Glide.Load.Engine;
using Com.Bumptech.Glide.Request;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Droid.Controls;
using Ixrono.App4Sales.Client.Droid.Interfaces;

namespace Ixrono.App4Sales.Client.Droid.Extensions
{
    public static class MenuExtensions
    {
        /// <summary>
        /// Set's the container for the content.
        /// This is to avoid having to add the Slidingmenu layout in all views
        /// </summary>
        public static void SetMenuContentView<TContext>(this TContext context, int viewId)
            where TContext : MvxAppCompatActivity, IMvxBindingContextOwner, ISlidingMenuActivity, View.IOnClickListener
        {
            try
            {
                FrameLayout view = new FrameLayout(context);
                context.BindingInflate(viewId, view);

                context.DrawerLayout = new DrawerLayout(context);
                // The bound view goes in first, as the drawer layout's main content, and the menu
                // layout is inflated into the same DrawerLayout afterwards.
                context.DrawerLayout.AddView(view);

                context.BindingInflate(Resource.Layout.appbar_menu_layout, context.DrawerLayout);
                // The content must be set before SetProfileImage and the toolbar lookup, because
                // both search the activity's view hierarchy.
                context.SetContentView(context.DrawerLayout);

                //Set menu image
                context.SetProfileImage();

                context.Toolbar = context.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                context.SetSupportActionBar(context.Toolbar);

                if (context.SupportActionBar != null)
                {
                    context.SupportActionBar.Title = "";
                    context.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                    context.SupportActionBar.Elevation = 0;
                }

                context.DrawerToggle = new ActionBarDrawerToggle(
                                                context,
                                                context.DrawerLayout,
                                                context.Toolbar,
                                                Resource.String.open_drawer,
                                                Resource.String.close_drawer);

                // The toggle's own indicator is turned off, ic_menu is shown as the up icon, and
                // its clicks go to the activity, which the type constraint requires to be an
                // IOnClickListener.
                context.DrawerToggle.DrawerIndicatorEnabled = false;
                context.DrawerToggle.SetHomeAsUpIndicator(Resource.Drawable.ic_menu);
                context.DrawerToggle.ToolbarNavigationClickListener = context;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Fills the actionbar menu image
        /// </summary>
        public static void SetProfileImage(this MvxAppCompatActivity context)
        {
            //Set menu image
            var imageFile = Mvx.IoCProvider.Resolve<IStorageService>().LogoUrl;
            GlideImageView mImageView = context.FindViewById<GlideImageView>(Resource.Id.iv_ToolbarImage);

            // LogoUrl is treated as a local file path: it is decoded with BitmapFactory and also
            // passed to LoadImage.
            if (!string.IsNullOrWhiteSpace(imageFile))
            {
                try
                {
                    using (var bmp = BitmapFactory.DecodeFile(imageFile))
                    {
                        // The logo's top-left pixel colours the view's background, so space left
                        // around the logo by FitCenter matches its edge; if the file cannot be
                        // decoded, the exception is caught and no image is loaded.
                        var pixel = bmp.GetPixel(0, 0);
                        mImageView.SetBackgroundColor(new Color(pixel));
                    }

                    // Disk and memory caches are bypassed, so a new logo written to the same path
                    // is shown instead of a cached copy.
                    RequestOptions requestOptions = new RequestOptions()
                                                    .InvokeDiskCacheStrategy(DiskCacheStrategy.None)
                                                    .SkipMemoryCache(true)
                                                    .FitCenter();

                    context.LoadImage(imageFile, mImageView, requestOptions);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                mImageView.ImageUrl = "";
            }
        }
    }
}
