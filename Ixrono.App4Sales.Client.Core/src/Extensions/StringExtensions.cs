/*
 * String helpers that split an administration setting, which may be a full URL, into a base URL
 * and a name. They also format money, check email addresses, and provide forgiving parsers for
 * numbers, booleans, guids and dates that return defaults instead of throwing.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Ixrono.App4Sales.Client.Core.Extensions
{
    public static class StringExtensions
    {
        public static string GetUrlFromAdministrationName(this string administrationName)
        {
            // changed URL change in v 5.6. backwards compatibility still needed
            if (!string.IsNullOrEmpty(administrationName) &&
                administrationName.StartsWith("http", StringComparison.OrdinalIgnoreCase) == true) // it's a URL instead of 'just' the application name
            {
                var lastSlash = administrationName.LastIndexOf('/') + 1; // index after slash
                if (lastSlash != -1)
                {
                    return administrationName.Substring(0, lastSlash);
                }
            }

            return "";
        }

        public static string GetNameFromAdministrationName(this string administrationName)
        {
            // changed URL change in v 5.6. backwards compatibility still needed
            if (!string.IsNullOrEmpty(administrationName) &&
                administrationName.StartsWith("http", StringComparison.OrdinalIgnoreCase) == true) // it's a URL instead of 'just' the appication name
            {
                var lastSlash = administrationName.LastIndexOf('/') + 1; // index after slash
                if (lastSlash != -1)
                {
                    administrationName = administrationName.Substring(lastSlash);
                }
            }

            if (!string.IsNullOrEmpty(administrationName))
            {
                return administrationName.Trim();
            }

            return "";
        }

        /// <summary>
        /// Rounds to two places and formats with the current culture's group separator, putting a
        /// space between the symbol and the number. For example, 1234.567 with "€" gives "€
        /// 1,234.57" in an English culture; without a symbol, Trim removes the leading space.
        /// </summary>
        public static string ToMoney(this decimal value, string currencySymbol = null)
        {
            return (currencySymbol + " " + Math.Round(value, 2).ToString("N2")).Trim();
        }

        public static bool StartsWithIgnoreCase(this string s, string value)
        {
            return s.StartsWith(value, StringComparison.OrdinalIgnoreCase);
        }

        #region String -> parsing

        public static int TryParseStringToInt(this string s, int defaultValue = 0)
        {
            if (string.IsNullOrEmpty(s))
            {
                return defaultValue;
            }

            // NumberStyles.Any with the invariant culture accepts signs, thousands separators and
            // zero fractions, so "1,234" gives 1234 and "1.0" gives 1, while "1.5" fails and
            // returns the default.
            if (int.TryParse(s.Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out int value))
            {
                return value;
            }

            return defaultValue;
        }

        public static int? TryParseStringToNullableInt(this string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return null;
            }

            s = s.Trim();
            // Unlike TryParseStringToInt, this uses the current culture and the default integer
            // style, so "1,234" returns null.
            if (!int.TryParse(s, out int value))
            {
                return null;
            }

            return value;
        }

        public static Guid TryParseStringToGuid(this string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return Guid.Empty;
            }

            // An unparsable string also yields Guid.Empty, so callers cannot tell it apart from
            // empty input.
            Guid.TryParse(s, out Guid value);
            return value;
        }

        public static bool TryParseStringToBool(this string s, bool defaultValue = false)
        {
            if (string.IsNullOrEmpty(s))
            {
                return defaultValue;
            }

            // Only "1", "true", "0" and "false" are recognised, in any letter case. Input such as
            // "yes" or " true" returns the default.
            s = s.ToLower();
            if (s.Equals("1") || s.Equals("true"))
            {
                return true;
            }

            if (s.Equals("0") || s.Equals("false"))
            {
                return false;
            }

            return defaultValue;
        }

        public static decimal? TryParseStringToDecimalInvariant(this string s)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                return null;
            }

            // Commas and dots are both treated as separators, and every dot except the last is
            // dropped as a thousands separator. For example, "1.234,56" becomes "1.234.56" and
            // then "1234.56", and "1,000" is read as 1.000, which is one.
            s = s.Replace(',', '.').Replace(" ", "");
            int lastDotIndex = s.LastIndexOf('.');
            for (int i = 0; i < lastDotIndex; ++i)
            {
                if (s[i] == '.')
                {
                    s = s.Remove(i, 1);
                    // Stepping i and lastDotIndex back keeps the scan aligned after Remove shifts
                    // the remaining characters to the left.
                    --i;
                    --lastDotIndex;
                }
            }

            if (decimal.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out decimal value))
            {
                return value;
            }

            return null;
        }

        public static DateTime TryParseStringToDateTime(this string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return DateTime.MinValue;
            }

            s = s.Trim();
            // Parsing uses the current culture. A failed parse leaves DateTime.MinValue, which is
            // the same result as empty input.
            DateTime.TryParse(s, out DateTime value);
            return value;
        }

        public static DateTime TryParseStringToDateTime(this string s, string format)
        {
            // A string that does not match the exact format gives the current time instead of an
            // error. A successful parse to DateTime.MinValue also becomes the current time.
            _ = DateTime.TryParseExact(s, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime value);
            return value != DateTime.MinValue ? value : DateTime.Now;
        }

        /// <summary>
        /// Requires a local part made of word characters and listed symbols, with single dots
        /// between groups, followed by an @. After the @ it requires either dotted labels ending in
        /// 1 to 20 letters or four dot-separated groups of digits.
        /// </summary>
        public static bool IsValidEmailAddress(this string emailAddress) => !string.IsNullOrWhiteSpace(emailAddress) &&
    Regex.IsMatch(emailAddress, @"^[\w!#$%&'*+\-/=?\^_`{|}~]+(\.[\w!#$%&'*+\-/=?\^_`{|}~]+)*@((([\-\w]+\.)+[a-zA-Z]{1,20})|(([0-9]{1,3}\.){3}[0-9]{1,20}))$");

        #endregion // String -> parsing
    }
}
