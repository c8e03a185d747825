/*
 * Shows a view only when the bound value is a non-empty ICollection. Null, an empty collection or
 * any value not implementing ICollection, such as a bare IEnumerable, collapses it.
 */
using MvvmCross.Plugin.Visibility;
using MvvmCross.UI;
using System;
using System.Collections;
using System.Globalization;

namespace Ixrono.App4Sales.Client.Droid.ValueConverters
{
    public class CollectionVisibilityValueConverter : MvxVisibilityValueConverter
    {
        protected override MvxVisibility Convert(object value, object parameter, CultureInfo culture)
        {
            var collection = value as ICollection;
            if (collection != null && collection.Count > 0)
            {
                return MvxVisibility.Visible;
            }

            return MvxVisibility.Collapsed;
        }
    }
}
