/*
 * Builds the item detail sections inside an activity: image thumbnails, a stock table, next
 * delivery dates and free fields. Each builder looks up its container by resource id and returns
 * if that container is absent. Otherwise it clears the container and stops when its data is null,
 * so passing null empties the section. Rows are added only for entries where at least one part is
 * non-empty. A thumbnail click moves the highlight through SetSelectedThumbnail and reports the
 * chosen URL to the view model.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Droid.Controls;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Extensions;

namespace Ixrono.App4Sales.Client.Droid.Extensions
{
    public static class ItemDetailsExtensions
    {
        /// <summary>
        /// Dynamically create images to preview
        /// </summary>
        /// <param name="thumbnailUrls">List of URLs for potential image thumbnails</param>
        public static List<GlideImageView> CreateImageThumbnails(this Activity context, List<string> thumbnailUrls, IThumbnailViewModel viewModel)
        {
            LinearLayout imageLayout = context.FindViewById<LinearLayout>(Resource.Id.ImageHolder);

            if (imageLayout == null)
                return null;
            imageLayout.RemoveAllViews();

            // The holder is cleared before this check, so null URLs remove the old thumbnails and
            // return null, just as a missing holder does.
            if (thumbnailUrls == null)
                return null;

            //Layout parameters are the same for all images
            var layoutParams = new LinearLayout.LayoutParams(context.DpToPx(60), context.DpToPx(60));
            // Every thumbnail shares this one 60 by 60 dp LayoutParams instance, with 2 dp side
            // margins.
            layoutParams.SetMargins(context.DpToPx(2), 0, context.DpToPx(2), 0);

            var thumbnails = new List<GlideImageView>();

            foreach (string imageUrl in thumbnailUrls)
            {
                // Blank URLs are skipped, so a view's index in the returned list can differ from
                // its URL's index: for the URLs a, blank, b, the view for b sits at index 1.
                if (!string.IsNullOrWhiteSpace(imageUrl))
                {
                    var imageView = new GlideImageView(context)
                    {
                        ImageUrl = imageUrl,
                        LayoutParameters = layoutParams,
                        Visibility = ViewStates.Visible
                    };

                    // Only the first thumbnail added starts with the selected background.
                    imageView.SetBackgroundResource(thumbnails.Count == 0 ? Resource.Drawable.ImageSelectSelector : Resource.Drawable.ImageSelectDefaultSelector);
                    imageView.Click += (sender, e) => {
                        
                        // The index is the clicked view's place in the thumbnail list.
                        thumbnails.SetSelectedThumbnail(thumbnails.IndexOf(imageView));
                        // The URL reported is the one captured for this view, so the view model
                        // gets the clicked image's URL whatever its position.
                        viewModel.ThumbnailSelected(imageUrl);
                    };
                    thumbnails.Add(imageView);
                    imageLayout.AddView(imageView);
                }
            }

            return thumbnails;
        }

        public static void SetSelectedThumbnail(this List<GlideImageView> thumbnails, int selectedIndex)
        {
            // Every thumbnail is reset, so a valid index leaves exactly one highlighted, while an
            // index outside the list, such as -1, leaves them all with the default background.
            for (int i = 0; i < thumbnails.Count; i++)
            {
                thumbnails[i].SetBackgroundResource(i == selectedIndex ? Resource.Drawable.ImageSelectSelector : Resource.Drawable.ImageSelectDefaultSelector);
            }
        }

        /// <summary>
        /// Create the content of the stock information tab for item scanning
        /// </summary>
        /// <param name="context">Current activity</param>
        /// <param name="stockInformation">Stock information to fill</param>
        public static void CreateStockInformation(this Activity context, List<StockValue> stockInformation)
        {
            var table = context.FindViewById<TableLayout>(Resource.Id.lyout_Stock);

            if (table == null)
                return;

            table.RemoveAllViews();

            if (stockInformation == null)
                return;

            foreach (StockValue line in stockInformation)
            {
                // An entry passes when either part is non-empty, so whitespace-only parts still
                // make a row, and null parts stay null after the null-conditional trim and
                // translate.
                if (!string.IsNullOrEmpty(line.Key) || !string.IsNullOrEmpty(line.Value))
                {
                    var view = new A4SFreeField(context)
                    {
                        Name = line.Key?.Trim()?.Translate(),
                        Value = line.Value?.Trim()?.Translate(),
                        AlignRight = true
                    };
                    
                    table.AddView(view);
                }
            }
        }


        public static void CreateNextDeliveryDates(this Activity context, List<OptKvp<string, string>> deliveryDates)
        {
            var table = context.FindViewById<TableLayout>(Resource.Id.lyout_NextDeliveryDates);

            if (table == null)
                return;

            table.RemoveAllViews();

            if (deliveryDates == null)
                return;

            foreach (var line in deliveryDates)
            {
                // This uses the same filter as the stock table, but a null or whitespace part is
                // shown as an empty string instead of being translated.
                if (!string.IsNullOrEmpty(line.Key) || !string.IsNullOrEmpty(line.Value))
                {
                    var view = new A4SFreeField(context)
                    {
                        Name = string.IsNullOrWhiteSpace(line.Key) ? "" : line.Key.Trim().Translate(),
                        Value = string.IsNullOrWhiteSpace(line.Value) ? "" : line.Value.Trim().Translate(),
                        AlignRight = true
                    };

                    table.AddView(view);
                }
            }
        }

        public static void CreateFreeFields(this Activity context, FreeFields freeFields)
        {
            TableLayout lyoutFreeFields = context.FindViewById<TableLayout>(Resource.Id.lyoutFreeFields);

            if (lyoutFreeFields == null)
                return;
            lyoutFreeFields.RemoveAllViews();

            // An empty field list clears the table just as a null one does.
            if (freeFields?.Fields == null || !freeFields.Fields.Any())
                return;

            foreach (FreeField line in freeFields.Fields)
            {
                // Unlike the other builders, this filter ignores whitespace-only names and values,
                // and the text is translated without trimming.
                if (!string.IsNullOrWhiteSpace(line.Name) || !string.IsNullOrWhiteSpace(line.Value))
                {
                    // A pop-up field is never collapsible, whatever its IsCollapsible says.
                    var view = new A4SFreeField(context)
                    {
                        Name = string.IsNullOrWhiteSpace(line.Name) ? "" : line.Name.Translate(),
                        Value = string.IsNullOrWhiteSpace(line.Value) ? "" : line.Value.Translate(),
                        IsHyperlink = line.IsHyperlink,
                        ShowDescription = line.ShowDescription,
                        IsPopup = line.IsPopUp,
                        ShowMaximumLines = line.MaximumLines,
                        IsCollapsible = !line.IsPopUp && line.IsCollapsible
                    };

                    // LoadText runs after the initializer has set every property and before the
                    // field joins the table.
                    view.LoadText();
                    lyoutFreeFields.AddView(view);
                }
            }
        }
    }
}
