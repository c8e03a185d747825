/*
 * Supplies the Android side of the app's client settings and services: fixed names and resource
 * ids, server addresses, the stored language and translations, catalog tile counts and image
 * sizing that depend on the screen, toasts, and web pages shown in the app. Members that depend on
 * the screen resolve the current top activity from the MvvmCross container on every call, so their
 * results follow whatever activity is in front at that moment. Language and translations are read
 * and written through the registered IStorageService.
 */
using Acr.UserDialogs;
using Android.Content;
using Android.Graphics;
using Android.Webkit;
using MvvmCross;
using MvvmCross.Platforms.Android;
using Ixrono.App4Sales.Client.Core;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Droid.Extensions;
using Ixrono.MvvmcrossEx.Core;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.MvvmcrossEx.Models;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Ixrono.App4Sales.Client.Droid.Services
{
    public class ClientService : IClientService, IA4SClientService, IBitmapExtensions
    {
        public string AppRootFolder => "_app";
        public string AppCompanyName => "Ixrono B.V.";
        public bool UseCatalogAsHome => false;
        public int SmallLogoAndroid => Resource.Drawable.LogoExtraSmall;
        public int IconAndroid => Resource.Drawable.Launcher;
        /// <summary>
        /// Translated on each read, so the text follows the language that is current at that
        /// moment.
        /// </summary>
        public string Title => "App4SalesTitle".Translate();
        public string Description => "App4SalesDescription".Translate();
        /// <summary>
        /// Both tile counts depend on IsTablet and are worked out by extension methods on the top
        /// activity.
        /// </summary>
        public int NumberOfTilesForCatalogPortrait => Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity.NumberOfCatalogTilesPortrait(IsTablet);

        public int NumberOfTilesForCatalogLandscape => Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity.NumberOfCatalogTilesLandscape(IsTablet);

        public bool IsLandscape => Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity.IsLandscape();

        public ToastConfig GetToastConfig(string message)
        {
            var toastConfig = new ToastConfig(message);

            toastConfig.SetMessageTextColor(System.Drawing.Color.White);

            return toastConfig;
        }

        // Settings of the app's environment (on Android its environment file), defaulting to the addresses the app names.
        public string DefaultServerUrl => Environment.GetEnvironmentVariable("APP4SALES_DEFAULT_SERVER_URL") ?? "https://api.ordering.example";

        /// <summary>
        /// Falls back to its built-in address when the variable is unset; GetServerUrl returns it
        /// for input with the acceptance prefix.
        /// </summary>
        public string AcceptanceServerUrl => Environment.GetEnvironmentVariable("APP4SALES_ACCEPTANCE_SERVER_URL") ?? "https://acc-api.ordering.example";

        public string GeneralNamespace => "Ixrono.App4Sales.Client.Core.ViewModels";

        public int? DialogResourceId => Resource.Layout.custom_dialog;

        public int? ErrorDialogResourceId => Resource.Layout.dialog_message_view;

        public void StoreLanguage(AppLanguage language)
        {
            Mvx.IoCProvider.Resolve<IStorageService>().StoreObjectAsync(language);
        }

        public AppLanguage GetLanguage()
        {
            return Mvx.IoCProvider.Resolve<IStorageService>().GetObject<AppLanguage>();
        }

        public List<AppTranslation> GetAppTranslations(string languageCode)
        {
            if (string.IsNullOrEmpty(languageCode))
            {
                return null;
            }

            // Codes are upper-cased first, so en and EN both look up the EN entry.
            languageCode = languageCode.ToUpperInvariant();

            var translations = Mvx.IoCProvider.Resolve<IStorageService>().GetObject<AppTranslations>(enableCaching: true);

            // An unknown code returns null, just like an empty one, so callers must handle null.
            if (translations.ContainsKey(languageCode))
            {
                return translations[languageCode];
            }

            return null;
        }

        public string DefaultForgotPasswordUrl => throw new NotImplementedException();

        public bool IsTablet
        {
            get
            {
                var activity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

                // With no activity in front, the device is treated as a tablet.
                if (activity == null)
                {
                    return true;
                }

                return activity.Resources.GetBoolean(Resource.Boolean.isTablet);
            }
        }

        /// <summary>
        /// Returns true if the with of the given image url + margin fits on the screen.
        /// </summary>
        public bool ImageWidthFitsOnScreen(string url, int screenMarginDp)
        {
            // Uses the width from ImageFitToScreen, which is set to the full screen width when it
            // comes within the margin of the edge. A true result therefore means the image leaves
            // more than the margin free. A file that cannot be decoded yields the screen width and
            // so false, while a caught failure yields Size.Empty, width 0, and so true.
            var activity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

            var bitmapSize = ImageFitToScreen(url, screenMarginDp);

            var screenWidth = activity.GetScreenWidth();

            return bitmapSize.Width < screenWidth;
        }

        /// <summary>
        /// Returns a resized bitmap size that fits on the screen by the given width.
        /// The heigth will also always fit on the screen.
        /// </summary>
        public Size ImageFitToScreen(string url, int screenMarginDp)
        {
            try
            {
                var activity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

                int screenHeight = activity.GetScreenHeight();

                int screenWidth = activity.GetScreenWidth();

                // The file is decoded only to read its pixel size, and the bitmap is disposed when
                // the block ends.
                using (Android.Graphics.Bitmap bitmap = BitmapFactory.DecodeFile(url))
                {
                    if (bitmap == null)
                    {
                        // A file that cannot be decoded yields the whole screen size.
                        return new Size(screenWidth, screenHeight);
                    }

                    // Width-to-height ratio of the decoded file, e.g. 1200 by 800 gives 1.5.
                    float ratio = (float)bitmap.Width / bitmap.Height;

                    // The height is the screen height minus 70 dp on tablets or 62 dp otherwise,
                    // converted to pixels, and the width follows from the ratio; e.g. a 2560 by
                    // 1600 screen with 140 px taken off gives height 1460 and, at ratio 1.5, width
                    // 2190.
                    int heightBitmap = screenHeight - (IsTablet ? ContextExtensions.DpToPx(activity, 70) : ContextExtensions.DpToPx(activity, 62));

                    int widthBitmap = (int)(heightBitmap * ratio);

                    //if the with of the bitmap is higher than the screen width or 
                    //if it is at least the screen width minus the given margin
                    //... return the screen width
                    if (widthBitmap > screenWidth || widthBitmap >= screenWidth - ContextExtensions.DpToPx(activity, screenMarginDp))
                    {
                        widthBitmap = screenWidth;
                    }

                    return new Size(widthBitmap, heightBitmap);
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as having no current activity, is logged with the path and
                // turns into an empty size.
                new Logger(typeof(ClientService)).Error($"ImageFitToScreen failed for: url - {url}", ex);

                return Size.Empty;
            }
        }

        public void ShowWebPage(string url)
        {
            // The web view is loaded and shown in a dialog over the current screen.
            WebView webView = new WebView(Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity)
            {
                Settings =
                {
                    JavaScriptEnabled = true,
                    AllowFileAccessFromFileURLs = false,
                    AllowUniversalAccessFromFileURLs = false,
                    BuiltInZoomControls = true
                }
            };

            webView.SetWebChromeClient(new WebChromeClient());
            webView.LoadUrl(url);

            // The dialog takes the web view's context, which is the top activity, so it opens over
            // that screen.
            var dialog = new Android.App.Dialog(webView.Context);
            dialog.SetContentView(webView);
            dialog.Show();
        }

        public string GetServerUrl(string url)
        {
            // A blank or missing value falls back to the default server.
            if (string.IsNullOrWhiteSpace(url))
            {
                return DefaultServerUrl;
            }

            // A value starting with ACC\ or ACC/ in any case selects the acceptance server,
            // whatever follows; e.g. acc/shop returns AcceptanceServerUrl. Any other value is used
            // as the server address unchanged.
            if (url.StartsWithIgnoreCase("ACC\\") || url.StartsWithIgnoreCase("ACC/"))
            {
                return AcceptanceServerUrl;
            }

            return url;
        }
    }
}
