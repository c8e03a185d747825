/*
 * Turns a bool into visibility for bindings: true shows the view, and false collapses it so it
 * takes no layout space.
 */
using MvvmCross.Plugin.Visibility;
using MvvmCross.UI;
using System;
using System.Globalization;

namespace Ixrono.App4Sales.Client.Droid.ValueConverters
{
    public class BoolVisibilityValueConverter : MvxBaseVisibilityValueConverter<bool>
    {
        protected override MvxVisibility Convert(bool value, object parameter, CultureInfo culture)
        {
            if (!value)
            {
                return MvxVisibility.Collapsed;
            }

            return MvxVisibility.Visible;
        }
    }
}
