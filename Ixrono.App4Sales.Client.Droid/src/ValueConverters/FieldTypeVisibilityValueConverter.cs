/*
 * Shows a view only when the bound value and the converter parameter name the same
 * NewCustomerFieldType. Both are turned into strings and parsed as enum names or numbers.
 */
using System;
using System.Globalization;
using MvvmCross.Plugin.Visibility;
using MvvmCross.UI;
using Ixrono.App4Sales.Client.Models.Enums;

namespace Ixrono.App4Sales.Client.Droid.ValueConverters
{
    public class FieldTypeVisibilityValueConverter : MvxVisibilityValueConverter
    {
        protected override MvxVisibility Convert(object value, object parameter, CultureInfo culture)
        {
            try
            {
                if (Enum.TryParse<NewCustomerFieldType>(value?.ToString(), out var fieldType))
                {
                    if (Enum.TryParse<NewCustomerFieldType>
                            (parameter?.ToString(), out var mustEqual))
                    {
                        // For example, a value and a parameter that both parse to the same member
                        // give Visible, while a null or unparsable parameter falls through to
                        // Collapsed.
                        return fieldType != mustEqual
                            ? MvxVisibility.Collapsed
                            : MvxVisibility.Visible;
                    }
                }
            }
            catch (Exception)
            {
            }
            return MvxVisibility.Collapsed;
        }
    }
}
