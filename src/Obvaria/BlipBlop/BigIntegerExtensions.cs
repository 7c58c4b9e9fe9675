using ScottGarland;
using SollaVik.Utils;
using Obvaria.BlipBlop.Data;

namespace Obvaria.BlipBlop
{
    public static class BigIntegerExtensions
    {
        /// <summary>
        /// Keeps the first n digits and zeroes the rest, truncating: 2345 with 2 gives 2300.
        /// </summary>
        public static BigInteger ZeroOutInsignificantDigits(this BigInteger value, int n)
        {
            string s = value.ToString();
            int zeros = s.TrimStart('-').Length - n;
            if (zeros <= 0)
            {
                return value;
            }

            return new BigInteger(s.Substring(0, s.Length - zeros) + new string('0', zeros));
        }

        /// <summary>
        /// Short form with up to two decimals, truncated, and the thousands postfix: 950 gives
        /// "950", 1234 "1.23K", 1200000 "1.2M", 1999999 "1.99M".
        /// </summary>
        public static string ToDisplayString(this BigInteger value)
        {
            string s = value.ToString();
            int thousands = (s.TrimStart('-').Length - 1) / 3;
            if (thousands == 0)
            {
                return s;
            }

            int whole = s.Length - thousands * 3;
            string decimals = s.Substring(whole, 2).TrimEnd('0');
            return s.Substring(0, whole) + (decimals.Length > 0 ? "." + decimals : "")
                + ExtremelyBigCountingNumber.GetPostfix((ulong) thousands);
        }

        public static BigInteger BigIntegerPow(this float baseNumber, ulong power)
        {
            return NumberUtils.BigIntegerPow(baseNumber, power);
        }
    }
}
