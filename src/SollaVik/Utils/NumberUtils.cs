using UnityEngine;
using ScottGarland;

namespace SollaVik.Utils
{
    public class NumberUtils
    {
        const int powPrecision = 1000;
        public NumberUtils() { }

        public static int GetPrecisionTenfold(float value)
        {
            return Mathf.RoundToInt(Mathf.Pow(10, GetPrecision(value)));
        }

        /// <summary>
        /// Counts the digits after the decimal point in the text form, and returns 1 for whole
        /// numbers. For 2.25 that gives 2, and GetPrecisionTenfold gives 100. The text form is the
        /// invariant one, so the point is "." in every culture.
        /// </summary>
        public static int GetPrecision(float value)
        {
            string valueAsString = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string[] valueAsStringSplit = valueAsString.Split('.');
            if (valueAsStringSplit.Length <= 1)
            {
                return 1;
            }

            return valueAsStringSplit[1].Length;
        }

        public static BigInteger BigIntegerPow(float baseNumber, ulong power)
        {
            if ((int)power < 0)
            {
                return 0;
            }

            // Small cases use float Pow directly, for example 2^10 = 1024.
            if (baseNumber < 3 && power < 15)
            {
                return new BigInteger((long)Mathf.RoundToInt(Mathf.Pow(baseNumber, power)));
            }

            // The base is scaled by 1000 and truncated, so only three decimals count: 1.5 becomes
            // 1500.
            BigInteger calc = BigInteger.Pow((int)(baseNumber * powPrecision), power);
            BigInteger precisionpow = BigInteger.Pow(powPrecision, power);
            // This keeps two extra decimal digits, which are then used for rounding: 1.5^3 gives
            // 3375 hundredths. Multiplying first keeps power 0, where precisionpow is 1, from
            // dividing by zero.
            BigInteger weis = calc * 100 / precisionpow;
            // Rounds up once the two extra digits reach 45, so 3375 becomes 3430 and then 34 after
            // dividing, where 0.75 rounds up to 34.
            if (weis%100 >= 45)
            {
                weis += 55;
            }

            weis = weis/100;
            return weis;
        }
    }
}
