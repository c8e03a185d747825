/*
 * Applies the converter parameter as a .NET format string. For example, value 3.5 with parameter
 * N2 builds "{0:N2}" and gives 3.50 in a culture that uses a dot as the decimal separator. A null
 * value returns null, and a null parameter returns the value unchanged.
 */
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace Ixrono.App4Sales.Client.Droid.ValueConverters
{
    public class StringFormatValueConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            if (parameter == null)
            {
                return value;
            }

            return string.Format("{0:" + parameter.ToString() + "}", value);
        }
    }
}
