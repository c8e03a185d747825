using Ixrono.MvvmcrossEx.Core.Extensions;
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace Ixrono.App4Sales.Client.Droid.ValueConverters
{
    /// <summary>
    /// Shows a key, such as a sync group's name or state, as the app's text for it.
    /// </summary>
    public class TranslateValueConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value?.ToString().Translate();
        }
    }
}
