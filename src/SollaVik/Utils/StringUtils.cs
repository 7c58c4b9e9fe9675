/*
 * Small string helpers: one turns "#EOL#" markers into newlines, and one formats an integer with a
 * chosen thousands separator.
 */
using System;
using System.Globalization;

namespace SollaVik.Utils
{
    public class StringUtils
    {
        private const string EOL = "#EOL#";

        private static NumberFormatInfo _numFrmtInfo = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();

        public StringUtils() { }

        public static string ConvertEOL(string value)
        {
            // Null and empty input both give an empty string.
            if (String.IsNullOrEmpty(value))
            {
                return String.Empty;
            }

            return value.Replace(EOL, "\n");
        }

        public static string AddIntSeperators(int value, string seperator=" ")
        {
            NumberFormatInfo nfi = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
            nfi.NumberGroupSeparator = seperator;

            // "#,0" groups digits in threes with the given separator, so 1234567 with the default
            // gives "1 234 567" and -1234 gives "-1 234".
            return value.ToString("#,0", nfi);
        }
    }
}
