/*
 * Serializable particle data: start and end positions plus a blop count.
 */
using UnityEngine;

namespace Obvaria.BlipBlop.Data {
    [System.Serializable]
    public class BlipParticleData {
        public Vector2 startPosition;
        public Vector2 endPosition;
        public int numBlops;
    }
}
