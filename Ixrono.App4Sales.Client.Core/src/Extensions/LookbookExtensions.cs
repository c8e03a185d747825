/*
 * Picks localized lookbook text and decides which editions and mood pictures stay visible. An
 * edition is kept when it, or one of its sub-editions followed recursively, holds a mood picture
 * in the valid set. A mood picture is kept when it has no item links or filters, has a URL, or
 * points at items left after customer and order type filtering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Interfaces;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Order = Ixrono.App4Sales.Client.Core.Models.Order;

namespace Ixrono.App4Sales.Client.Core.Extensions
{
    public static class LookbookExtensions
    {
        /// <summary>
        /// The first description whose language code matches wins; a missing or empty value falls
        /// back to the translated Name.
        /// </summary>
        public static string GetText<TObject>(this TObject obj, string languageCode) where TObject : ILookbookItem
        {
            string title = "";
            if (obj.Descriptions != null)
            {
                title = obj.Descriptions.FirstOrDefault(x => x.LanguageCode != null && x.LanguageCode.IsEquals(languageCode))?.Value;
            }

            if (string.IsNullOrEmpty(title))
            {
                title = obj.Name.Translate();
            }

            return title;
        }

        /// <summary>
        /// One memo dictionary serves the whole call, so an edition reached as a sub-edition of
        /// several others is evaluated once. The result keeps the input order.
        /// </summary>
        public static List<Edition> Validate(this IEnumerable<Edition> editions, IEnumerable<Guid> validMoodPictureIds, IEnumerable<Edition> allEditions)
        {
            Dictionary<int, bool?> validatedEditions = new Dictionary<int, bool?>();

            List<Edition> result = new List<Edition>();

            foreach (Edition edition in editions)
            {
                if (edition.ValidateFilters(allEditions, validMoodPictureIds, validatedEditions))
                {
                    result.Add(edition);
                }
            }

            return result;
        }

        /// <summary>
        /// In the memo, null means evaluation is in progress and true or false is final. Marking
        /// null before recursing means an edition met again through its own sub-editions is skipped
        /// instead of being entered again, so cyclic references end. Sub-edition ids that match no
        /// edition are ignored.
        /// </summary>
        public static bool ValidateFilters(this Edition edition, IEnumerable<Edition> editions, IEnumerable<Guid> validMoodPictureIds, Dictionary<int, bool?> validatedEditions)
        {
            if (validatedEditions.TryGetValue(edition.EditionId, out bool? validResult))
            {
                if (validResult.HasValue)
                {
                    return validResult.Value;
                }
            }

            validatedEditions.AddOrUpdate(edition.EditionId, null);

            if (edition.MoodPictures.Any(x => validMoodPictureIds.Contains(x)))
            {
                validatedEditions.AddOrUpdate(edition.EditionId, true);
                return true;
            }

            if (edition.SubEditions.Count == 0)
            {
                validatedEditions.AddOrUpdate(edition.EditionId, false);
                return false;
            }


            foreach (int subEditionId in edition.SubEditions)
            {
                // A sub-edition already found valid makes this edition valid; one that is invalid or
                // still in progress is skipped.
                if (validatedEditions.TryGetValue(subEditionId, out bool? subValid) && subValid == true)
                {
                    validatedEditions.AddOrUpdate(edition.EditionId, true);
                    return true;
                }

                if (!validatedEditions.ContainsKey(subEditionId))
                {
                    Edition subEdition = editions.FirstOrDefault(x => x.EditionId == subEditionId);
                    if (subEdition?.ValidateFilters(editions, validMoodPictureIds, validatedEditions) == true)
                    {
                        validatedEditions.AddOrUpdate(edition.EditionId, true);
                        return true;
                    }
                }
            }

            validatedEditions.AddOrUpdate(edition.EditionId, false);
            return false;
        }

        /// <summary>
        /// With no items the input sequence comes back unfiltered. If prefiltering throws, all
        /// items are used. If checking one picture throws, that picture is left out and the rest
        /// are still checked.
        /// </summary>
        public static IEnumerable<MoodPicture> Validate(this IEnumerable<MoodPicture> moodPictures, List<Item> items, Order order, Customer customer)
        {
            List<Item> filteredItems = new List<Item>();
            List<MoodPicture> validatedMoodPictures = new List<MoodPicture>();

            if (items == null || items.Count == 0)
            {
                return moodPictures;
            }

            try
            {
                filteredItems = items.PreFilterItems(customer?.ItemFilters, order?.OrderType?.ItemFilters);
            }
            catch
            {
                filteredItems = items;
            }

            foreach (MoodPicture moodPicture in moodPictures)
            {
                try
                {
                    // && binds tighter than ||, so a picture with a URL is kept whatever its links
                    // or filters.
                    if ((moodPicture.LinkedItems?.Count ?? 0) == 0 && (moodPicture.ItemFilters?.Count ?? 0) == 0 || !string.IsNullOrEmpty(moodPicture.Url))
                    {
                        validatedMoodPictures.Add(moodPicture);
                        continue;
                    }

                    if (moodPicture.LinkedItems?.Any(x => filteredItems.Any(y => y.ItemCode == x.ItemCode)) == true)
                    {
                        validatedMoodPictures.Add(moodPicture);
                        continue;
                    }

                    // ValidateFilters needs only one filtered item that matches one of the
                    // picture's filters, which is looser than the all-filters rule used in
                    // prefiltering.
                    if ((moodPicture.ItemFilters?.Count ?? 0) != 0 && filteredItems.ValidateFilters(moodPicture.ItemFilters))
                    {
                        validatedMoodPictures.Add(moodPicture);
                    }
                }
                catch { }
            }

            return validatedMoodPictures;
        }
    }
}
