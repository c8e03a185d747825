/*
 * String helpers for translated texts and case-insensitive comparison. Translate looks up the text
 * provider in the IoC container on every call, so App.Initialize must have run first.
 */
using System;
using Ixrono.MvvmcrossEx.Core.Services;
using MvvmCross;
using MvvmCross.Plugin.JsonLocalization;

namespace Ixrono.MvvmcrossEx.Core.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// The text of a key in the current language, formatted with the arguments; a key without
        /// a text is returned as it is.
        /// </summary>
        public static string Translate(this string key, params object[] args)
        {
            if (string.IsNullOrEmpty(key))
            {
                return key;
            }

            // If the registered builder is not a TextProviderBuilder, or it has no text for the
            // key, the key itself is used.
            var text = (Mvx.IoCProvider.Resolve<IMvxTextProviderBuilder>() as TextProviderBuilder)?.GetText(key) ?? key;
            // With no arguments the text is returned unformatted, so braces stay literal. With
            // arguments, "Items: {0}" and 3 give "Items: 3", and a placeholder index past the last
            // argument throws FormatException.
            return args?.Length > 0 ? string.Format(text, args) : text;
        }

        public static string TranslateToUpper(this string key, params object[] args)
        {
            // ToUpper uses the current culture; a null or empty key passes through unchanged.
            return key.Translate(args)?.ToUpper();
        }

        /// <summary>
        /// Unlike Translate, this does no lookup, and a null format throws.
        /// </summary>
        public static string Format2(this string format, params object[] args)
        {
            return string.Format(format, args);
        }

        public static bool IsEquals(this string a, string b)
        {
            // Two nulls count as equal; null and empty do not.
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        public static bool ContainsIgnoreCase(this string a, string b)
        {
            // Either argument null gives false; an empty b is found in any non-null a.
            return a != null && b != null && a.IndexOf(b, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
