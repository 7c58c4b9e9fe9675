/*
 * Computes the next blip multiplier upgrade from the saved state. Before the first purchase it
 * offers startMultiplier for startDuration, at a cost scaled by the base click rate. Afterwards it
 * derives the multiplier and cost for the saved index + 1 from powers of upgradeMultiplier and
 * costMultiplier plus flat per-index increases. An inspector-edited override list can then replace
 * the multiplier for chosen indices. Results are written into one reused MultiplierGameData.
 */
using System.Collections.Generic;
using SollaVik.Utils;
using ScottGarland;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Obvaria.BlipBlop.Data.ScriptableObjects
{
    [CreateAssetMenu( menuName = "Data/Blip Multiplier Upgrade Settings", fileName = "BlipMultiplierUpgradeSettings.asset" )]
    public class BlipMultiplierUpgradeSettings : ScriptableObject
    {
        [System.Serializable]
        public class MultiplierGameData
        {
            public BigInteger multiplier;
            public long time;
            public BigInteger cost;
            public ulong index;
        }

        [System.Serializable]
        public class OverrideData
        {
            public ulong index;
            public int      multiplier;
        }


        [SerializeField, TableList]
        private List<OverrideData> _overrideLevels;

        [SerializeField] public int startMultiplier = 2;
        [SerializeField] public float upgradeFlatIncrease = 1f;
        [SerializeField] public float upgradeMultiplier = 1.2f;

        [SerializeField] public int startCost = 50;
        [SerializeField] public float costFlatIncrease = 1f;

        [SerializeField, OnValueChanged( "CalculateMultiplierPrecision" )]
        public float costMultiplier = 1.2f;

        [SerializeField] public int startDuration = 12;

        [SerializeField, HideInInspector]
        private int _costMultiplierPrecision = 1;

        private MultiplierGameData _tempData = new MultiplierGameData();

        public MultiplierGameData GetNextLevelData()
        {
            if( !Managers.SaveManager.saveData.multiplierIsFirstBought ) {
                _tempData.multiplier = startMultiplier;
                _tempData.time = startDuration;
                _tempData.index = 0;

                // Calculate a reference cost tha considers the initial blip rate.
                BigInteger cost   = startMultiplier * startDuration * SystemSettings.instance.baseClickRateNormal;
                _tempData.cost = SystemSettings.instance.GetClosestFoldedNumber( cost );
                return _tempData;
            }

            return CalculateData( Managers.SaveManager.saveData.multiplier, Managers.SaveManager.saveData.multiplierIndex + 1 );
        }

        /// <summary>
        /// The multiplier uses the power at index, but the cost uses index + 1, so the cost runs
        /// one step ahead. With costFlatIncrease 1 and startCost 50, index 3 adds a flat cost of 3
        /// × 50 = 150 and a flat multiplier of 3.
        /// </summary>
        private MultiplierGameData CalculateData( BigInteger multiplier, ulong index ) {
            int flatMultiplier = Mathf.RoundToInt( upgradeFlatIncrease * index );
            int flatCost = (int)( costFlatIncrease * index ) * startCost;
            BigInteger newMultiplier = NumberUtils.BigIntegerPow( upgradeMultiplier, index ) + flatMultiplier + startMultiplier;
            BigInteger newCost = NumberUtils.BigIntegerPow( costMultiplier, index + 1 ) * startCost + flatCost;

            _tempData.multiplier = newMultiplier.ZeroOutInsignificantDigits( 3 );
            _tempData.cost = newCost.ZeroOutInsignificantDigits( 2 );
            _tempData.index = index;

            // Find returns null when no override matches, leaving the computed values. A match
            // replaces only the multiplier; the computed cost is kept.
            OverrideData overrideData = _overrideLevels.Find( x => x.index == index );
            if( overrideData != null ) {
                _tempData.index      = overrideData.index;
                _tempData.multiplier = overrideData.multiplier;
            }

            return _tempData;
        }



        /// <summary>
        /// Turns the number of decimal digits into a power of ten: "1.25" has two digits and gives
        /// 100, and "2" has none and gives 1.
        /// </summary>
        private void CalculateMultiplierPrecision()
        {
            string   costMultiplierString   = costMultiplier.ToString();
            string[] costMultiplierSections = costMultiplierString.Split( new char[] { '.' } );
            if( costMultiplierSections.Length <= 1 ) { _costMultiplierPrecision = 1; }
            else { _costMultiplierPrecision = Mathf.RoundToInt( Mathf.Pow( 10f, costMultiplierSections[ 1 ].Length ) ); }
        }
    }
}
