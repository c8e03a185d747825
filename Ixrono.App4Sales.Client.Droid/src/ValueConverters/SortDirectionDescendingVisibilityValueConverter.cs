/*
 * Maps a sort direction to a view visibility: the bound view shows only for descending, and every
 * other direction collapses it so it takes no layout space.
 */
using MvvmCross.Plugin.Visibility;
using MvvmCross.UI;
using Ixrono.App4Sales.Client.Models.Enums;
using System;
using System.Globalization;

namespace Ixrono.App4Sales.Client.Droid.ValueConverters
{
    public class SortDirectionDescendingVisibilityValueConverter : MvxVisibilityValueConverter
    {
        protected override MvxVisibility Convert(object value, object parameter, CultureInfo culture)
        {
            // Assumes a non-null SortDirection value; anything else throws.
            if ((SortDirection)value == SortDirection.Descending)
            {
                return MvxVisibility.Visible;
            }

            // Ascending ends here, so when both converters are bound to the same value, their two
            // views never show together.
            return MvxVisibility.Collapsed;
        }
    }
}
