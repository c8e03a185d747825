/*
 * Shows a view only for a non-zero decimal. Null, zero or any value that cannot be unboxed as
 * decimal, such as a boxed int 5, collapses it through the catch.
 */
using MvvmCross.Plugin.Visibility;
using MvvmCross.UI;
using System;
using System.Globalization;

namespace Ixrono.App4Sales.Client.Droid.ValueConverters
{
    public class DecimalVisibilityValueConverter : MvxVisibilityValueConverter
    {
        protected override MvxVisibility Convert(object value, object parameter, CultureInfo culture)
        {
            try
            {
                return value == null || (decimal) value == 0.0m
                    ? MvxVisibility.Collapsed
                    : MvxVisibility.Visible;
            }
            catch
            {
                return MvxVisibility.Collapsed;
            }
        }
    }
}
