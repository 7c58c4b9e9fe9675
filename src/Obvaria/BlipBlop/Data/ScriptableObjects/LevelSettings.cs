/*
 * Builds and caches the requirement table for every level from startLevel to maxLevel and serves
 * the entries for the player's current and next level. The table is built on first access, or
 * again after Initialise clears it. It uses the prestige rank read at build time, so requirements
 * follow a rank change only after UpdateLevelData runs again. Each requirement grows by powers of
 * levelRequirementMultiplier from a base raised by prestige.
 */
using System;
using System.Collections.Generic;
using SollaVik;
using SollaVik.Utils;
using ScottGarland;
using Sirenix.OdinInspector;
using UnityEngine;
using Thread = System.Threading.Thread;

namespace Obvaria.BlipBlop.Data.ScriptableObjects
{
    [CreateAssetMenu( menuName = "Data/Level Settings", fileName = "LevelSettings.asset" )]
    public class LevelSettings : ScriptableObject
    {
        [Serializable]
        public class LevelGameData
        {
            public int level;
            public BigInteger levelRequirement;
            public float levelUpBonusPercent;

            public LevelGameData() {}

            public LevelGameData(LevelGameData data)
            {
                level                   = data.level;
                levelRequirement        = data.levelRequirement;
                levelUpBonusPercent     = data.levelUpBonusPercent;
            }
        }

        [Serializable]
        public class LevelDisplayData
        {
            public int level;
            public string levelRequirement;
            public float levelUpBonusPercent;
        }

        public int startLevel = 2;
        public int maxLevel = 100;
        public int baseLevelRequirement = 100;
        public float levelRequirementMultiplier = 1.1f;
        public float prestigeLevelMultiplier = 0.2f;

        public float levelUpBonusPercent = 0.5f;
        public float levelUpBonusMultiplier = 1f;
        public int startBonusDuration = 11;

        private LevelGameData _tempData = new LevelGameData();

        /// <summary>
        /// Prestige rank captured by UpdateLevelData and used by every CalculateData call after it.
        /// </summary>
        private int _prestigeRank;

        private List<LevelGameData> _lgd;

        private List<LevelGameData> _levelGameData
        {
            get {
                // An empty list also triggers a rebuild, not only a missing one.
                if( _lgd == null || _lgd.Count == 0 ) {
                    UpdateLevelData();
                }

                return _lgd;
            }
        } 

        public void Initialise() {
            _lgd = null;
        }

        public LevelGameData GetCurrentLevelData() {
            if (Managers.SaveManager.saveData.levelRank < startLevel)
                return null;

            // The table starts at startLevel, so level 5 with startLevel 2 is entry 3.
            int index = Managers.SaveManager.saveData.levelRank - startLevel;
            return _levelGameData[ index ];
        }

        public LevelGameData GetNextLevelData() {
            int nextLevel = Managers.SaveManager.saveData.levelRank + 1;

            // Past maxLevel there is no next level, so null is returned instead of reading beyond
            // the table.
            if (nextLevel > maxLevel)
                return null;

            int index = nextLevel - startLevel;
            return _levelGameData[index];
        }

        public void UpdateLevelData() {
            // A missing save counts as rank 0, so the table can be built before any save is
            // loaded.
            _prestigeRank = (Managers.SaveManager.saveData != null) 
                                ? Managers.SaveManager.saveData.prestigeRank
                                : 0;
            if( _lgd == null ) {
                _lgd = new List<LevelGameData>();
            }
            else {
                _lgd.Clear();
            }

            // Builds one entry per level: 99 entries with the defaults of 2 to 100.
            for( int level = startLevel; level <= maxLevel; level++ ) {
                _lgd.Add( CalculateData( level ) );
            }
        }

		public LevelGameData CalculateData( int level ) {
            _tempData.level = level;
			// Every level at or below startLevel gets the base requirement, without the prestige
			// bonus.
			if( level <= startLevel ) {
				// This is the first level of the game
				_tempData.levelRequirement = baseLevelRequirement;
				_tempData.levelUpBonusPercent = levelUpBonusPercent;
			} else {
				int gen = level - startLevel;
				// Each prestige rank raises the base by prestigeLevelMultiplier: rank 1 with 0.2
				// gives 1.2, and a base of 100 becomes 120.
				float bonus = 1f + ( _prestigeRank * prestigeLevelMultiplier );
				int basicRequirementWithBonus = (int) ( baseLevelRequirement * bonus );

				BigInteger levelRequirement;

                BigInteger multiplier = NumberUtils.BigIntegerPow( levelRequirementMultiplier, (ulong) gen );
                // Large values use the BigInteger power. Small ones keep the float power so
                // fractions survive until rounding: level 4 with rank 1 gives 1.1² × 120 = 145.2,
                // rounded to 145.
                if( multiplier > 100 || basicRequirementWithBonus > 1000 ) {
                    levelRequirement = multiplier * basicRequirementWithBonus;
                }
                else {
                    levelRequirement = (int) Math.Round( Mathf.Pow( levelRequirementMultiplier, gen ) * basicRequirementWithBonus );
                }

				_tempData.levelRequirement = levelRequirement;
				_tempData.levelUpBonusPercent = levelUpBonusPercent;
			}

			// Returns a copy because _tempData is reused, so each table entry is a separate
			// object.
			return new LevelGameData(_tempData);
		}
    }
}
