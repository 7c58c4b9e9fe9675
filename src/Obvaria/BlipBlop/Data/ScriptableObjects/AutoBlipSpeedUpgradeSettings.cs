/*
 * Computes the next auto-blip speed upgrade from the saved purchase state. Before the first
 * purchase it offers the start speed at the start cost; afterwards it calculates the level after
 * the saved index. Speed grows with the product of two logarithms of the index, and cost grows by
 * powers of costMultiplier. Results are written into one reused AutoBlipGameData, so each call
 * overwrites the object returned by the previous one.
 */
using SollaVik.Utils;
using ScottGarland;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Obvaria.BlipBlop.Data.ScriptableObjects
{
    [CreateAssetMenu( menuName = "Data/Auto Blip Speed Upgrade Settings", fileName = "AutoBlipSpeedUpgradeSettings.asset" )]
    public class AutoBlipSpeedUpgradeSettings : ScriptableObject
    {
        [InfoBox("This variable will actually unlock storage vault upgrades.")]
        public int unlockAutoBlipCost = 1000;

        [OnValueChanged("OnStartClicksPerSecondChanged")]
        public float startClicksPerSecond = 0.33f;

        public float clicksPerSecondMultiplier = 1f;
        public float mysteriousReferenceSpeed = 10f;

        public int startCost = 2000;

        [OnValueChanged("OnCostMultiplierChanged")]
        public float costMultiplier = 1.2f;

        [SerializeField, HideInInspector]
        private int _costMultiplierPrecision = 1;

        [System.Serializable]
        public class AutoBlipDisplayData
        {
            public ulong   index;
            public float   clicksPerSecond;
            public float   msBetweenUpdates;
            public string  cost;
        }

        [System.Serializable]
        public class AutoBlipGameData
        {
            public float     clicksPerSecond;
            public float     msBetweenUpdates;
            public BigInteger       cost;
            public ulong     index;
        }

        private AutoBlipGameData _tempData = new AutoBlipGameData();

        /// <summary>
        /// Computed once from the start speed and then cached: 0.33 gives round(1 / 0.33) - 1 = 3 -
        /// 1 = 2. Later edits to startClicksPerSecond do not change it.
        /// </summary>
        private int _cti = -1;
        private int _clicksTurnIndex
        {
            get
            {
                if( _cti == -1 ) {
                    _cti = Mathf.RoundToInt( 1f / startClicksPerSecond ) - 1;
                }
                return _cti;
            }
        }


        /// <summary>
        /// The first offer takes its cost from GetClosestFoldedNumber, while later levels take
        /// theirs from CalculateData.
        /// </summary>
        public AutoBlipGameData GetNextLevelData()
        {
            if( !Managers.SaveManager.saveData.autoBlipClicksPerSecondIsFirstBought ) {
                _tempData.index = 0;
                _tempData.clicksPerSecond = startClicksPerSecond;
                _tempData.msBetweenUpdates = 1000f / _tempData.clicksPerSecond;
                _tempData.cost = SystemSettings.instance.GetClosestFoldedNumber( startCost );
                return _tempData;
            }

            return CalculateData( Managers.SaveManager.saveData.autoBlipClicksPerSecondIndex + 1 );
        }

        private AutoBlipGameData CalculateData(ulong index)
        {
            float speed = startClicksPerSecond;
            // A multiplier of 1, the default, is no log base (log(1) = 0): the speed stays at the
            // start speed.
            if (index > 0 && clicksPerSecondMultiplier != 1f)
            {
                // Speed is log base clicksPerSecondMultiplier of index times log base
                // mysteriousReferenceSpeed of index, plus the start speed.
                float referenceLog = Mathf.Log((float)index, mysteriousReferenceSpeed);
                // With index 10, a multiplier of 2 and a reference of 10, this is log2(10) ×
                // log10(10) + 0.33 ≈ 3.32 × 1 + 0.33 ≈ 3.65 clicks per second.
                speed = Mathf.Log((float)index, clicksPerSecondMultiplier) * referenceLog + startClicksPerSecond;
            }

            _tempData.clicksPerSecond = speed;
            // The interval is the inverse of the speed in milliseconds: 0.33 clicks per second is
            // about 3030 ms.
            _tempData.msBetweenUpdates = 1000f / _tempData.clicksPerSecond;
            _tempData.index = index;

            // Below 100, float Pow is cast to long. From 100 upward, BigIntegerPow is used so large
            // costs are not limited by that cast.
            if (index <= 1)
                _tempData.cost = startCost;
            else if (index < 100)
                _tempData.cost = (long)(Mathf.Pow(costMultiplier, (float)index) * startCost);
            else
                _tempData.cost = NumberUtils.BigIntegerPow(costMultiplier, index) * startCost;
            // Both cost branches and the start cost pass through this step before the data is
            // returned.
            _tempData.cost = _tempData.cost.ZeroOutInsignificantDigits(2);
            return _tempData;
        }
    }
}
