/*
 * Gives the bonus and icon for the player's current or next prestige rank. The bonus is
 * startBonusPercent at startLevel and rises by multiplierBonusPercent per rank above it, up to
 * maxBonusPercent. Bonus data is written into one reused PrestigeGameData, so GetCurrentData and
 * GetNextLevelData return the same object and the second call overwrites the first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SollaVik;
using SollaVik.Utils;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Obvaria.BlipBlop.Data.ScriptableObjects
{
    [CreateAssetMenu( menuName = "Data/Prestige Settings", fileName = "PrestigeSettings.asset" )]
    public class PrestigeSettings : ScriptableObject
    {
        [Serializable]
        public class PrestigeGameData
        {
            public int prestigeLevel;
            public float bonusPercent;
        }

        [Serializable]
        public class PrestigeDisplayData
        {
            public int prestigeLevel;
            public float bonusPercent;
        }

        public int startLevel;

        public float currentBonusPercent;

        public float startBonusPercent = 0.1f;
        public float multiplierBonusPercent = 1.05f;
        public float maxBonusPercent = 10f;

        public List<Sprite> prestigeIcons;

        private PrestigeGameData _tempData = new PrestigeGameData();

        public PrestigeGameData GetCurrentData() {
            return CalculateData( Managers.SaveManager.saveData.prestigeRank );
        }
        public PrestigeGameData GetNextLevelData() {
            return CalculateData( Managers.SaveManager.saveData.prestigeRank + 1 );
        }

        public Sprite GetCurrentPrestigeIcon() {
            int indexOfCurrentIcon = Managers.SaveManager.saveData.prestigeRank;
            return GetPrestigeIcon( indexOfCurrentIcon );
        }


        public Sprite GetNextPrestigeIcon() {
            int nextGenRank = Managers.SaveManager.saveData.prestigeRank + 1;
            return GetPrestigeIcon( nextGenRank );
        }


		private Sprite GetPrestigeIcon( int prestigeRank ) {
			// Ranks past the end of the list reuse the last icon: rank 7 with 5 icons shows index
			// 4.
			int i = Mathf.Min( prestigeRank, prestigeIcons.Count - 1 );
			Sprite prestigeIcon = prestigeIcons[ i ];
			return prestigeIcon;
		}


        private PrestigeGameData CalculateData( int prestigeLevel ) {
            _tempData.prestigeLevel = prestigeLevel;

            if( prestigeLevel == startLevel ) { _tempData.bonusPercent = startBonusPercent; }
            else {
                int gen = prestigeLevel - startLevel;
                // With startLevel 0, 0.1 and 1.05, rank 3 gives 0.1 + 3 × 1.05 = 3.25, and rank 10
                // gives 10.6, capped to 10. A rank below startLevel makes gen negative and the
                // bonus falls below the start value.
                _tempData.bonusPercent = Math.Min( maxBonusPercent, startBonusPercent + gen * multiplierBonusPercent );
            }

            return _tempData;
	    }
    }
}
