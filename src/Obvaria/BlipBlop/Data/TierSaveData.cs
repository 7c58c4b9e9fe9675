/*
 * Serializable per-tier save record: its tierTreshold and whether its UI was shown.
 */
using System;

namespace Obvaria.BlipBlop.Data {
    [System.Serializable]
    public class TierSaveData {
        public int tierTreshold;
        public bool hasShownUI;
    }
}
