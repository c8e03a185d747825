/*
 * Chooses a check-box drawable id from a bool for bound image views: false gives the empty box and
 * true the filled one.
 */
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace Ixrono.App4Sales.Client.Droid.ValueConverters
{
    public class BooleanToDrawableValueConverter : MvxValueConverter<bool, int>
    {
        protected override int Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!value)
                return Resource.Drawable.ic_empty_check_box_48dp;

            return Resource.Drawable.ic_fill_check_box_48dp;
        }
    }
}
