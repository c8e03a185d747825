/*
 * Shows a view only when the value's text is null, empty or whitespace. The value is turned into
 * text first, so the number 0 becomes "0" and collapses the view.
 */
using MvvmCross.Plugin.Visibility;
using MvvmCross.UI;
using System;
using System.Globalization;

namespace Ixrono.App4Sales.Client.Droid.ValueConverters
{
    public class InvertedStringVisibilityValueConverter : MvxVisibilityValueConverter
    {
        protected override MvxVisibility Convert(object value, object parameter, CultureInfo culture)
        {
            if (string.IsNullOrWhiteSpace(value?.ToString()))
            {
                return MvxVisibility.Visible;
            }

            return MvxVisibility.Collapsed;
        }
    }
}
