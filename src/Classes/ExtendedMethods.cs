using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace SelvaTro.Classes
{
    static class ExtendedMethods
    {
        public static int ToInt(this double value)
        {
            return (int)Math.Round(value);
        }

        /// <summary>
        /// Text that is no number gives 0; a decimal value is rounded.
        /// </summary>
        public static int ToInt(this string value)
        {
            double result;
            if (value == null || !double.TryParse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result)) return 0;
            return result.ToInt();
        }

        /// <summary>
        /// Millimetres to pixels at the given resolution (dots per inch).
        /// </summary>
        public static int MmToPixel(double mm, double dpi)
        {
            return (mm * dpi / 25.4).ToInt();
        }

        public static bool ValidIP(string ip)
        {
            IPAddress address;
            return ip != null && ip.Split('.').Length == 4 && IPAddress.TryParse(ip, out address);
        }

        public static string RemoveExtraEnd(this string value, string end)
        {
            return value.EndsWith(end) ? value.Substring(0, value.Length - end.Length) : value;
        }

        /// <summary>
        /// Keeps only the characters a CouchDB database name may hold.
        /// </summary>
        public static string ReplaceSpecialCharacters(this string value)
        {
            return Regex.Replace(value, @"[^a-z0-9_$()+\-/]", "");
        }

        /// <summary>
        /// Writes the decimal mark of each number as the current culture's, so double.Parse reads it.
        /// </summary>
        public static string[] DecimalChange(this string[] values)
        {
            string separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            return values.Select(v => v.Replace(".", separator).Replace(",", separator)).ToArray();
        }
    }
}
