/*
 * Reverses ObjectVisibilityValueConverter: a null value shows the view, and any other value, even
 * an empty string or zero, collapses it.
 */
using System;
using System.Globalization;
using MvvmCross.Plugin.Visibility;
using MvvmCross.UI;

namespace Ixrono.App4Sales.Client.Droid.ValueConverters
{
    public class InvertedObjectVisibilityValueConverter : MvxVisibilityValueConverter
    {
        protected override MvxVisibility Convert(object value, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return MvxVisibility.Visible;
            }

            return MvxVisibility.Collapsed;
        }
    }
}
