using System.Reflection;

namespace Ixrono.MvvmcrossEx.Core.Extensions
{
    public static class PropertyInfoExtensions
    {
        /// <summary>
        /// The property's value on the object as T; a string is the value's text.
        /// </summary>
        public static T GetValue<T>(this PropertyInfo property, object obj)
        {
            var value = property.GetValue(obj);
            return typeof(T) == typeof(string) ? (T)(object)value?.ToString() : (T)value;
        }
    }
}
