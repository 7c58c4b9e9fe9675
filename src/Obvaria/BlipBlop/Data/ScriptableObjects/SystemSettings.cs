/*
 * Holds global tuning values and maps numbers onto a stepped folded sequence. The sequence counts
 * by 1 up to singlefoldMax, by 5 up to fivefoldMax and by 10 up to tenfoldMax, then repeats at
 * each higher power of ten. GetBaseFoldDigit reduces a number to a leading value, a power-of-ten
 * multiplier and a step size. GetClosestFoldedNumber and GetNextFoldedNumber build their results
 * from these, and GetFoldedIndex counts a number's position using cached per-band index counts.
 * OnEnable publishes the asset through the static instance for other code to read.
 */
using System;
using Obvaria.BlipBlop.UI;
using Sirenix.OdinInspector;
using ScottGarland;
using SollaVik;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Obvaria.BlipBlop.Data.ScriptableObjects
{
    [CreateAssetMenu(menuName = "Data/System Settings", fileName = "SystemSettings.asset", order = 0)]
    public class SystemSettings : ScriptableObject
    {
        #region Settings

        [SerializeField, HideLabel, InfoBox(
             "The three values represent where values will go from incrementing by 1, by 5 and by 10.\n\nF.ex. the range 1-25 increases by 1, the range 25-50 increases by 5 at a time and 50-100 increases by 10 at a time. Which will mean you get a number sequence like this:\n1,2,3,4,5,6,7,8,9,10(...)20,21,22,23,24,25,30,35,40,45,50,60,70,80,90,100")]
        private FoldNumber _foldNumber;

        private int _singlefoldMax
        {
            get { return _foldNumber.singlefoldMax; }
        }

        private int _fivefoldMax
        {
            get { return _foldNumber.fivefoldMax; }
        }

        private int _tenfoldMax
        {
            get { return _foldNumber.tenfoldMax; }
        }

        /// <summary>
        /// The number of blops needed for the shop to unlock.
        /// </summary>
        [SerializeField, InfoBox("The number of blops needed for the shop to unlock.")]
        public int shopUnlock = 10;

        [System.Serializable]
        public class FoldNumber
        {
            [LabelText("Single/Five/Ten splits"), HorizontalGroup(0.6f)]
            public int singlefoldMax = 15;
            
            [HideLabel, LabelWidth(0), HorizontalGroup(0.2f)]
            public int fivefoldMax = 50;
            
            [HideLabel, LabelWidth(0), HorizontalGroup(0.2f)]
            public int tenfoldMax = 100;
        }

        #endregion

        #region Backgound calculations

        /// <summary>
        /// Each count is computed on first read and cached; nothing in this class resets them, so
        /// fold settings changed afterwards do not reach the counts.
        /// </summary>
        private int _sfic = -1;
        private int _ffic = -1;
        private int _tfic = -1;

        private int _singlefoldIndexCount
        {
            get
            {
                if (_sfic == -1)
                {
                    _sfic = _singlefoldMax;
                }

                return _sfic;
            }
        }

        /// <summary>
        /// Index count through the five band. With defaults 15, 50, 100 this is 15 + (35 / 5) = 22,
        /// and the division is done on ints.
        /// </summary>
        private int _fivefoldIndexCount
        {
            get
            {
                if (_ffic == -1)
                {
                    _ffic = _singlefoldMax + Mathf.RoundToInt((_fivefoldMax - _singlefoldMax) / 5);
                }

                return _ffic;
            }
        }

        /// <summary>
        /// Adds the ten band: 22 + (50 / 10) = 27. Another 10 is taken off when singlefoldMax is at
        /// least 10, giving 17 with defaults. GetFoldedIndex adds this count once for each extra
        /// power of ten.
        /// </summary>
        private int _tenfoldIndexCount
        {
            get
            {
                if (_tfic == -1)
                {
                    _tfic = _fivefoldIndexCount + Mathf.RoundToInt((_tenfoldMax - _fivefoldMax) / 10);

                    if (_singlefoldMax >= 10)
                        _tfic -= 10;
                }

                return _tfic;
            }
        }

        #endregion

        public static SystemSettings instance { get; private set; }

        [SerializeField] public int baseClickRateNormal = 2;

        [SerializeField] public int baseClickRateFast = 10;
        
                
        /// <summary>
        /// When a second asset is enabled, it logs an error and the first one stays as instance.
        /// </summary>
        private void OnEnable()
        {
            if (instance != null && instance != this)
            {
                D.LogError("Two instances of 'SystemSettings' exists in the project. The project should only have one!");
                return;
            }

            instance = this;
        }

        /// <summary>
        /// Rounds the leading value to its step and scales it back up. Example: 2880 gives leading
        /// value 28.8, multiplier 2 and step 5, so round(5.76) = 6 and 6 * 5 * 100 = 3000.
        /// </summary>
        public BigInteger GetClosestFoldedNumber(BigInteger number)
        {
            GetBaseFoldDigit(number, out float baseNumber, out int factor, out BigInteger multiplier);

            return Mathf.RoundToInt(baseNumber / factor) * factor * new BigInteger(10).Pow(multiplier);
        }

        /// <summary>
        /// Adds one step at the number's scale; 2000 has step 5 and multiplier 2, giving 2500.
        /// </summary>
        public BigInteger GetNextFoldedNumber(BigInteger number)
        {
            GetBaseFoldDigit(number, out float baseNumber, out int factor, out BigInteger multiplier);

            BigInteger diff = factor * new BigInteger(10).Pow(multiplier);

            return number + diff;
        }

        /// <summary>
        /// Position of number in the folded sequence. Example with defaults: 30 has value 30 and no
        /// extra digits, so the index is 15 + round(15 / 5) = 18, minus 1, giving 17. 250 becomes
        /// value 25 with one extra digit, giving 17 + 15 + 2 - 1 = 33. With a startValue, numbers
        /// below it give 0, and other results are counted from the index after startValue.
        /// </summary>
        public int GetFoldedIndex(BigInteger number, int startValue = -1, bool isLogging = false)
        {
            if (number < startValue) return 0;

            string valueString = number.ToString();
            
            BigInteger closestFoldedNumber = GetClosestFoldedNumber(number);

            int length = Mathf.Min(valueString.Length, 3);
            string firstThree = valueString.Substring(0, length);
            int value = int.Parse(firstThree);

            int diff = valueString.Length - length;

            // Keeps value under 100 and moves the dropped digit into the scale count.
            if (value >= 100)
            {
                value /= 10;
                diff += 1;
            }
            
            int index = 0;

            index = diff * _tenfoldIndexCount;
            
            if (value <= _singlefoldMax)
            {
                index += value;
            }
            else if (value <= _fivefoldMax)
            {
                index += _singlefoldIndexCount + Mathf.RoundToInt((value - _singlefoldMax) / 5f);
            }
            else if (value < _tenfoldMax)
            {
                index += _fivefoldIndexCount + Mathf.RoundToInt((value - _fivefoldMax) / 10f);
            }

            // With the default startValue, 1 is taken off so that the number 1 maps to index 0.
            if (startValue == -1) index -= 1;

            if (startValue != -1)
            {
                int start = GetFoldedIndex(startValue);
                
                index -= (start + 1);
            }
            //If first index is the missing piece cost that we're trying to buy, we wanna reduce the index by one 
            //to get the correct cost, because 0 is no cost.
            
            return index;
        }

        /// <summary>
        /// Takes up to the first four digits, and four digits are scaled down to three. multiplier
        /// starts at the digit count minus one, is 0 below 100, and drops by one when the leading
        /// value is cut under 100. Example: 2000 reads 2000, becomes 200 and then 20, with
        /// multiplier 2 and step 5. A number under 100 keeps its value with multiplier 0, so 37
        /// gets step 5 and rounds to 35.
        /// </summary>
        void GetBaseFoldDigit(BigInteger number, out float baseNumber, out int factor, out BigInteger multiplier)
        {
            string numberString = number.ToString();
            string firstTwo = string.Empty;

            for (int i = 0, length = Mathf.Min(numberString.Length, 4); i < length; i++)
            {
                firstTwo += numberString[i];
            }

            baseNumber = int.Parse(firstTwo);
            if (firstTwo.Length == 4)
            {
                //Make sure number is 3 digits- so we get proper values to find fold index.
                baseNumber = baseNumber / 10f;
            }


            multiplier = numberString.Length - 1;
            if (number < 100)
            {
                multiplier = 0;
            }
            else if (baseNumber >= 100)
            {
                baseNumber = baseNumber / 10;
                multiplier -= 1;
            }


            // Step is 1 below singlefoldMax, 5 up to fivefoldMax and 10 up to tenfoldMax; a
            // leading value at or above tenfoldMax keeps step 1.
            factor = 1;
            if (baseNumber >= _singlefoldMax && baseNumber < _fivefoldMax)
            {
                number = factor = 5;
            }
            else if (baseNumber >= _fivefoldMax && baseNumber < _tenfoldMax)
            {
                factor = 10;
            }
        }
    }
}
