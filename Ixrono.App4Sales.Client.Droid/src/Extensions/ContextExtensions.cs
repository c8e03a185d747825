/*
 * Screen-size helpers for activities. DpToPx and PxToDp scale by DensityDpi/160. GetScreenHeight
 * and GetScreenWidth return pixel sizes from the display metrics, and those sizes choose the
 * catalog tile count. DetermineNumberOfTiles prefers a tile count stored in the catalog settings
 * and measures the screen only when that count is missing or not positive. GetTileHeightAndWidth
 * splits a list's measured height evenly between the tiles and derives each tile's width from that
 * height.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Util;
using Java.Lang;
using MvvmCross;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Settings;
using Ixrono.App4Sales.Client.Droid.Adapters;
using Ixrono.MvvmcrossEx.Core;

namespace Ixrono.App4Sales.Client.Droid.Extensions
{
    public static class ContextExtensions
    {
        /// <summary>
        /// Convert Dp to Pixel
        /// </summary>
        public static int DpToPx(this Context context, float dp)
        {
            DisplayMetrics metrics = context.Resources.DisplayMetrics;
            // DensityDpi is cast to its dots-per-inch number and divided by the 160 dpi baseline,
            // then the product is truncated: at 480 dpi, 180 dp becomes 540 px and 0.5 dp becomes
            // 1 px.
            return (int)(dp * ((int)metrics.DensityDpi / 160f));
        }

        /// <summary>
        /// Convert Pixel to Dp
        /// </summary>
        public static int PxToDp(this Context context, int px)
        {
            DisplayMetrics metrics = context.Resources.DisplayMetrics;
            return (int)(px / ((int)metrics.DensityDpi / 160f));
        }

        public static int GetScreenHeight(this Activity context)
        {
            DisplayMetrics displayMetrics = context.GetDisplayMetrics();
            float density = displayMetrics.Density;
            // Pixels are turned into whole dp with the float Density, then DpToPx turns them back
            // into pixels; 1920 px at density 3 gives 640 dp and then 1920 px again.
            float dpHeight = displayMetrics.HeightPixels / density;

            return context.DpToPx((int)dpHeight);
        }
        public static int GetScreenWidth(this Activity context)
        {
            DisplayMetrics displayMetrics = context.GetDisplayMetrics();
            float density = displayMetrics.Density;
            float dpWidth = displayMetrics.WidthPixels / density;
            return context.DpToPx((int)dpWidth);
        }

        /// <summary>
        /// Returns the device's size
        /// </summary>
        /// <param name="context">System related information</param>
        /// <returns>DisplayMetrics</returns>
        static DisplayMetrics GetDisplayMetrics(this Activity context)
        {
            DisplayMetrics displayMetrics;

            // If reading the default display throws, the catch uses the resource metrics instead,
            // which are null when Resources is null.
            try
            {
                displayMetrics = new DisplayMetrics();
                context.WindowManager.DefaultDisplay.GetMetrics(displayMetrics);
            }
            catch
            {
                displayMetrics = context.Resources?.DisplayMetrics;
            }
            return displayMetrics;
        }

        public static int NumberOfCatalogTiles(this Activity context, bool isTablet, int heightDp = 0)
        {
            // Zero means no size was given, so the current pixel height from GetScreenHeight is
            // measured here.
            if (heightDp == 0)
                heightDp = GetScreenHeight(context);

            // A tablet always gets one tile more than a phone: above 1900 gives 3 or 4, above 1160
            // gives 2 or 3, and anything else 1 or 2, so 1920 on a phone gives 3 and exactly 1900
            // on a tablet gives 3.
            if (heightDp > 1900)
            {
                if (!isTablet)
                    return 3;
                else
                    return 4;
            }
            else if (heightDp > 1160)
            {
                if (!isTablet)
                    return 2;
                else
                    return 3;
            }
            else
            {
                if (!isTablet)
                    return 1;
                else
                    return 2;
            }
        }

        public static int NumberOfCatalogTilesPortrait(this Activity context, bool isTablet)
        {
            int height = context.GetScreenHeight();
            int width = context.GetScreenWidth();

            // The larger side is used whatever the rotation, so a 1080 by 1920 screen is judged on
            // 1920.
            int heightDp = height > width ? height : width;

            return context.NumberOfCatalogTiles(isTablet, heightDp);
        }

        public static int NumberOfCatalogTilesLandscape(this Activity context, bool isTablet)
        {
            int height = context.GetScreenHeight();
            int width = context.GetScreenWidth();

            // The smaller side is used, so the same 1080 by 1920 screen falls into the lowest
            // band, giving 1 tile on a phone and 2 on a tablet.
            int heightDp = height > width ? width : height;

            return context.NumberOfCatalogTiles(isTablet, heightDp);
        }

        public static bool IsLandscape(this Activity context)
        {
            int height = context.GetScreenHeight();
            int width = context.GetScreenWidth();

            // A square screen counts as portrait, because equal sides return false.
            return height < width;
        }

        public static int DetermineNumberOfTiles(this Activity context)
        {
            var clientService = Mvx.IoCProvider.Resolve<IA4SClientService>();
            var catalogSettings = Mvx.IoCProvider.Resolve<ISettingsService>().CatalogSettings;

            // Orientation comes from the client service's IsLandscape flag, not from the
            // IsLandscape extension above. A missing setting leaves tiles null, and a null or
            // non-positive count falls back to a measured count based on the current screen
            // height.
            var tiles = clientService.IsLandscape ? catalogSettings.SelectedTilesForCatalogLandscape?.Value : catalogSettings.SelectedTilesForCatalogPortrait?.Value;

            if (tiles.GetValueOrDefault() <= 0)
                return context.NumberOfCatalogTiles(clientService.IsTablet, 0);
            return tiles.Value;
        }

        /// <summary>
        /// Get the tile height and width
        /// </summary>
        /// <param name="layout">The layout holding the tiles</param>
        /// <param name="context">Current activity</param>
        /// <param name="numberOfTiles">Number of tiles to fit in the height</param>
        /// <param name="measuredWidth">Available width</param>
        /// <param name="measuredHeight">Available height</param>
        public static (int tileWidth, int tileHeight) GetTileHeightAndWidth(this RecyclerView layout, Activity context, int numberOfTiles, int measuredWidth, int measuredHeight)
        {
            //min width should be 180 dp
            var heightMinDps = context.DpToPx(180);           

            //Heights are the same, we need to split on the total number we can have without overflowing
            var defaultHeight = measuredHeight / numberOfTiles;

            //We will let width always be 70% of height
            var tileWidth = (int)(defaultHeight * 0.7);

            // The upper bound is checked first, so the 180 dp minimum applies only when the 70%
            // width already fits, and it can then exceed measuredWidth. For example, height 1800
            // with 3 tiles gives 600 by 420, and at 480 dpi the 540 px minimum wins.
            if (tileWidth > measuredWidth)
                tileWidth = measuredWidth;
            else if (tileWidth < heightMinDps)
                tileWidth = heightMinDps;

            // The integer division above drops any remainder, and a numberOfTiles of 0 throws
            // DivideByZeroException.
            return (tileWidth, defaultHeight);
        }
    }
}
