/*
 * Declared to bind a string to an int, but Convert returns 0 for every value, so no resource is
 * chosen.
 */
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace Ixrono.App4Sales.Client.Droid.ValueConverters
{
    public class Iso2ToFlagValueConverter : MvxValueConverter<string, int>
    {
        protected override int Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            return 0;
        }
    }
}
