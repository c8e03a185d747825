/*
 * Narrows catalog item lists by item class filters and by search text. PreFilterItems chains mood
 * picture, linked item, order and customer filters, and each stage narrows the result of the one
 * before. FilterItems combines a free-text search with catalog filters. Both rely on ApplyFilters,
 * which keeps an item only when it matches every filter, while ValidateFilters only asks whether
 * any item matches any single filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Extensions;

namespace Ixrono.App4Sales.Client.Core.Extensions
{
    public static class ItemClassLiteExtensions
    {
        /// <summary>
        /// When mood picture filters are given, linked items are taken from the unfiltered source
        /// and added to the filtered set; otherwise the linked items replace the source entirely.
        /// Order and customer filters then narrow that set, and Distinct drops items added twice by
        /// the union, using T's equality. With no arguments the result is a new list with the
        /// source's items.
        /// </summary>
        public static List<T> PreFilterItems<T>(this List<T> source, List<ItemClassLite> customerFilters = null, List<ItemClassLite> orderFilters = null, List<ItemClassLite> moodPictureFilters = null, List<LinkedItem> linkedItems = null) where T : IItemObject
        {
            List<T> tmpItems = source;

            if (moodPictureFilters?.Count > 0)
                tmpItems = ApplyFilters(tmpItems, moodPictureFilters).ToList();

            if (linkedItems != null)
            {
                List<T> tmpLinkedItems = source.Where(x => linkedItems.Any(y => y.ItemCode == x.ItemCode)).ToList();
                if (moodPictureFilters?.Count > 0)
                    tmpItems.AddRange(tmpLinkedItems);
                else
                    tmpItems = tmpLinkedItems;
            }

            if (orderFilters?.Count > 0)
                tmpItems = ApplyFilters(tmpItems, orderFilters).ToList();

            if (customerFilters?.Count > 0)
                tmpItems = ApplyFilters(tmpItems, customerFilters).ToList();

            return tmpItems.Distinct().ToList();
        }

        public static List<T> FilterItems<T>(this IEnumerable<T> source, string searchText, List<ItemClassLite> catalogFilters) where T : IItemObject
        {
            searchText = searchText?.Trim().ToLower();

            IEnumerable<T> tmpItems = source.AsEnumerable();
            if (!string.IsNullOrEmpty(searchText))
            {
                // Every word must be found in the code, description or search description, or
                // match the EAN code, so "red shirt" keeps only items containing both words
                // somewhere.
                string[] searchWords = searchText.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                tmpItems = tmpItems.Where(x => searchWords.All(y =>
                        x.ItemCode.ContainsIgnoreCase(y) ||
                        x.Description.ContainsIgnoreCase(y) ||
                        x.EanCode.IsEquals(y) ||
                        x.SearchDescription.ContainsIgnoreCase(y)
                    ));
            }

            if (catalogFilters != null && catalogFilters.Count > 0)
                tmpItems = ApplyFilters(tmpItems, catalogFilters);

            return tmpItems?.ToList();
        }

        /// <summary>
        /// Evaluated lazily. For each filter the item needs an item class with the same ItemClass
        /// and at least one shared value: with filters Color {red, blue} and Size {M}, an item with
        /// Color {red} and Size {L} is dropped.
        /// </summary>
        public static IEnumerable<T> ApplyFilters<T>(this IEnumerable<T> source, List<ItemClassLite> filters) where T : IItemObject
        {
            return source.Where(item => filters.All(catalogFilter => item.ItemClassValues.Any(itemItemClass =>
                    itemItemClass.ItemClass == catalogFilter.ItemClass && itemItemClass.Value.Any(itemItemClassValue =>
                        catalogFilter.Value.Any(itemItemClassValue.Equals)))));
        }

        /// <summary>
        /// Unlike ApplyFilters, this returns true at the first item that matches any one filter; an
        /// empty source or filter list gives false.
        /// </summary>
        public static bool ValidateFilters<T>(this IEnumerable<T> source, List<ItemClassLite> filters) where T : IItemObject
        {
            foreach (T item in source)
            {
                foreach (ItemClassLite catalogFilter in filters)
                {
                    if (item.ItemClassValues.Any(itemItemClass => itemItemClass.ItemClass == catalogFilter.ItemClass && itemItemClass.Value.Any(itemItemClassValue => catalogFilter.Value.Any(itemItemClassValue.Equals))))
                        return true;
                }
            }
            return false;
        }
    }
}
