/*
 * Describes how the storage vault grows with each purchase and what the next upgrade costs.
 * GetNextLevelData reads the saved vault size and index from SaveManager and passes them to
 * CalculateData. Inside the fixed-step table, CalculateData takes size and cost from running
 * totals; past the table, it uses the size and cost multipliers. The running totals, the step
 * count and the size-to-cost ratio are built on first read and cached, and the inspector change
 * handlers clear those caches through ResetBackgroundValues. Both public paths fill and return the
 * one shared _tempData object, so each call overwrites the previous result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ScottGarland;
using SollaVik;
using SollaVik.Utils;
using Obvaria.BlipBlop.Managers;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Obvaria.BlipBlop.Data.ScriptableObjects
{
    [CreateAssetMenu(menuName = "Data/Storage Vault Upgrade Settings", fileName = "StorageVaultUpgradeSettings.asset")]
    public class StorageVaultUpgradeSettings : ScriptableObject
    {
        /// <summary>
        /// Result of one calculation; index is the upgrade level that the size and cost belong to.
        /// </summary>
        [System.Serializable]
        public class StorageGameData
        {
            public BigInteger size;
            public BigInteger cost;
            public ulong index;
        }

        /// <summary>
        /// One row of the fixed table: numSteps upgrades, where each step after the first adds size
        /// and every step adds cost.
        /// </summary>
        [System.Serializable]
        public class FixedStepData
        {
            public int numSteps;
            public int size;
            public int cost;
        }

        #region Fixed Step

        /// <summary>
        /// Walked in order by the accumulated properties; the combined numSteps of all rows is the
        /// number of upgrades priced from the table.
        /// </summary>
        public List<FixedStepData> fixedStepData;

        #endregion

        #region Custom Step

        [OnValueChanged("OnStartSizeChanged")] public int startSize = 1 * 100;

        [OnValueChanged("OnSizeMultiplierChanged")]
        public float sizeMultiplier = 1f;

        [OnValueChanged("OnStartCostChanged")] public int startCost = 2000;

        [OnValueChanged("OnCostMultiplierChanged")]
        public float costMultiplier = 1.2f;

        /// <summary>
        /// Serialized so the precisions computed in the change handlers are kept with the asset.
        /// </summary>
        [SerializeField, HideInInspector] private int _costMultiplierPrecision = 1;
        [SerializeField, HideInInspector] private int _sizeCostRatioPrecision = 1;

        #endregion

        #region Backgound calculations

        private List<int> _afss; //Accumulated fixed step sizes

        private List<int> _afsc; // Accumulated fixed step costs

        /// <summary>
        /// Reused for every result instead of allocating, so a caller that needs to keep values
        /// must copy them before the next call.
        /// </summary>
        private StorageGameData _tempData = new StorageGameData();

        /// <summary>
        /// -1 means not yet computed; the same holds for _tfs below.
        /// </summary>
        private int _scr = -1;

        private int _accumulatedTotalStepSizes = -1;
        private int _accumulatedTotalStepCosts = -1;
        private int _tfs = -1;


        /// <summary>
        /// Example: startCost 2000 and startSize 100 give 20, which is then scaled by the precision
        /// NumberUtils returns and rounded to an int.
        /// </summary>
        private int _sizeCostRatio
        {
            get
            {
                if (_scr == -1)
                {
                    float result = (float) startCost / (float) startSize;
                    _sizeCostRatioPrecision = NumberUtils.GetPrecisionTenfold(result);
                    _scr = Mathf.RoundToInt(result * _sizeCostRatioPrecision);
                }

                return _scr;
            }
        }

        /// <summary>
        /// Running size after each fixed step, one entry per step. The first step of every row adds
        /// startSize, and later steps add the row's size when it is positive. Example: one row of 3
        /// steps with size 50 and startSize 100 gives 100, 150, 200. An empty list counts as not
        /// built, so an empty table rebuilds on every read.
        /// </summary>
        private List<int> _accumulatedFixedStepSizes
        {
            get
            {
                if (_afss == null || _afss.Count == 0)
                {
                    _afss = new List<int>();

                    int _size = 0;
                    for (int i = 0, l = fixedStepData.Count; i < l; i++)
                    {
                        FixedStepData data = fixedStepData[i];

                        for (int step = 0; step < data.numSteps; step++)
                        {
                            if (step == 0)
                                _size += startSize;
                            else if (data.size > 0)
                                _size += data.size;

                            _afss.Add(_size);
                        }
                    }

                    _accumulatedTotalStepSizes = _size;
                }


                return _afss;
            }
        }

        /// <summary>
        /// Running cost after each fixed step, with every step adding its row's cost; the example
        /// row with cost 100 gives 100, 200, 300.
        /// </summary>
        private List<int> _accumulatedFixedStepCosts
        {
            get
            {
                if (_afsc == null || _afsc.Count == 0)
                {
                    _afsc = new List<int>();

                    int _cost = 0;
                    for (int i = 0, l = fixedStepData.Count; i < l; i++)
                    {
                        FixedStepData data = fixedStepData[i];

                        for (int step = 0; step < data.numSteps; step++)
                        {
                            _cost += data.cost;

                            _afsc.Add(_cost);
                        }
                    }

                    _accumulatedTotalStepCosts = _cost;
                }

                return _afsc;
            }
        }

        /// <summary>
        /// Equals the length of both accumulated lists, which keeps the list lookups in
        /// CalculateData in range.
        /// </summary>
        private int _totalFixedSteps
        {
            get
            {
                if (_tfs == -1)
                {
                    _tfs = fixedStepData.Sum(item => item.numSteps);
                }

                return _tfs;
            }
        }

        #endregion

        public StorageGameData GetNextLevelData()
        {
            // Before the first purchase, the offer is the base size at index 0, and its cost is
            // rounded by SystemSettings, which must already be enabled.
            if (SaveManager.saveData.storageVaultSizeIsFirstBought == false)
            {
                _tempData.size = startSize;
                _tempData.index = 0;
                _tempData.cost = SystemSettings.instance.GetClosestFoldedNumber(startCost);
                return _tempData;
            }

            // After the first purchase, the next level is one past the saved index and starts from
            // the saved size.
            return CalculateData(SaveManager.saveData.storageVaultSize,
                SaveManager.saveData.storageVaultSizeIndex + 1);
        }

        private StorageGameData CalculateData(BigInteger size, ulong index)
        {
            BigInteger cost = 0;

            // Inside the table, index 0 keeps the passed size and later indices take the running
            // total; cost is startCost plus the running cost. With the example row, index 2 gives
            // size 200 and cost 2300.
            if (index < (ulong) _totalFixedSteps)
            {
                if (index > 0) size = _accumulatedFixedStepSizes[(int) index];

                cost = startCost + _accumulatedFixedStepCosts[(int) index];
            }
            else
            {
                // Past the fixed table, size and cost grow as multiplier^(index+1). For example,
                // costMultiplier 1.2 at index 1 gives 1.44 * 2000 = 2880 before rounding. The size
                // never drops below the current one, as with a size multiplier of 1.
                BigInteger grownSize = sizeMultiplier.BigIntegerPow(index + 1) * startSize;
                if (grownSize > size) size = grownSize;

                cost = costMultiplier.BigIntegerPow(index + 1) * startCost;
            }

            _tempData.size = size;
            _tempData.index = index;
            _tempData.cost = cost;
            _tempData.cost = _tempData.cost.ZeroOutInsignificantDigits(2);
            return _tempData;
        }

        #region Setting Events

        /// <summary>
        /// Odin runs each handler when its field changes in the inspector; each one drops the
        /// caches and reads _sizeCostRatio at once, so the ratio and its stored precision are
        /// refreshed.
        /// </summary>
        void OnStartSizeChanged()
        {
            ResetBackgroundValues();

            int _ = _sizeCostRatio;
        }

        void OnStartCostChanged()
        {
            ResetBackgroundValues();

            int _ = _sizeCostRatio;
        }

        void OnSizeMultiplierChanged()
        {
            ResetBackgroundValues();

            int _ = _sizeCostRatio;
        }

        void OnCostMultiplierChanged()
        {
            ResetBackgroundValues();

            int _ = _sizeCostRatio;

            _costMultiplierPrecision = NumberUtils.GetPrecisionTenfold(costMultiplier);
        }

        /// <summary>
        /// Clears the ratio, both running-total lists and the step count, so the next read rebuilds
        /// them from the current settings.
        /// </summary>
        private void ResetBackgroundValues()
        {
            _scr = -1;
            _afss = null;
            _afsc = null;
            _tfs = -1;
        }

        #endregion
    }
}
