/*
 * Maps string values onto object properties by reflection, finding each property either by the Id
 * of its MappingFieldAttribute or by its own name. MapPropertyValue converts the string to the
 * property's type before setting it, and it looks up price lists by id in storage. GetValue reads
 * a property back as a string.
 */
using MvvmCross;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Attributes;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.MvvmcrossEx.Core.Extensions;
using System;
using System.Linq;
using System.Reflection;

namespace Ixrono.App4Sales.Client.Core.Extensions
{
    public static class PropertyInfoExtensions
    {
        /// <summary>
        /// An unknown property name is ignored. A non-empty valueToBackoffice replaces value before
        /// conversion. A bad int becomes 0, a bad bool becomes false and a bad date becomes
        /// DateTime.MinValue.
        /// </summary>
        public static void MapPropertyValue<TObject>(this TObject entity,
          string propertyName, string value, string valueToBackoffice = null)
        {
            PropertyInfo prop = GetMappingProperty(typeof(TObject), propertyName);
            if (prop == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(valueToBackoffice))
            {
                value = valueToBackoffice;
            }

            if (prop.PropertyType == typeof(int))
            {
                prop.SetValue(entity, value.TryParseStringToInt());
            }
            else if (prop.PropertyType == typeof(decimal))
            {
                // Commas and dots are both accepted as separators, so "1.234,5" becomes 1234.5.
                prop.SetValue(entity, value.TryParseStringToDecimalInvariant());
            }
            else if (prop.PropertyType == typeof(bool))
            {
                prop.SetValue(entity, value.TryParseStringToBool());
            }
            else if (prop.PropertyType == typeof(DateTime))
            {
                prop.SetValue(entity, value.TryParseStringToDateTime());
            }
            else if (prop.PropertyType == typeof(GenderType))
            {
                // An empty or unknown gender leaves the property unchanged; Enum.TryParse also
                // accepts numeric strings.
                if (!string.IsNullOrEmpty(value) && Enum.TryParse(value, out GenderType v))
                {
                    prop.SetValue(entity, v);
                }
            }
            else if (prop.PropertyType == typeof(PriceList))
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // The value is read as a price list Id. When storage returns no list or no
                    // matching entry, the property is left unchanged.
                    var priceList = Mvx.IoCProvider.Resolve<IStorageService>().GetList<PriceList>()?.FirstOrDefault(x => x.Id == value.TryParseStringToInt());
                    if (priceList != null)
                    {
                        prop.SetValue(entity, priceList);
                    }
                }
            }
            else
            {
                // Every other property type receives the raw string, so the property must accept a
                // string for SetValue to succeed.
                prop.SetValue(entity, value);
            }
        }

        /// <summary>
        /// Returns the first public property whose attribute Id or name matches according to
        /// IsEquals, or null. When several properties match, the order in which GetProperties
        /// returns them decides, and reflection does not guarantee that order.
        /// </summary>
        public static PropertyInfo GetMappingProperty(this Type typeOfObject, string propertyName)
        {
            var properties = typeOfObject.GetProperties();
            foreach (PropertyInfo prop in properties)
            {
                MappingFieldAttribute attr = prop.GetCustomAttribute<MappingFieldAttribute>();
                if ((attr != null && attr.Id.IsEquals(propertyName)) || prop.Name.IsEquals(propertyName))
                {
                    return prop;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns "" when obj is null or no property matches, but returns null when the property's
        /// value is null.
        /// </summary>
        public static string GetValue(this object obj, string propertyName)
        {
            PropertyInfo prop = obj?.GetType().GetMappingProperty(propertyName);
            if (prop != null)
            {
                return prop.GetValue(obj)?.ToString();
            }
            return "";
        }
    }
}
