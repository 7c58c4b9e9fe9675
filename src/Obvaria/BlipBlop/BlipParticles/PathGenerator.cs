/*
 * Builds a randomised waypoint path from a source toward a target end point and writes it into one
 * DOTweenPath. Each WayPointData entry places one waypoint at a fraction of the source-to-target
 * offset plus a random x and y range. Optionally, each waypoint's x is flipped so it keeps the
 * source's sign. Trigger only stores a callback for subclasses, and GeneratePath must run before
 * the returned DOTweenPath holds fresh waypoints. In the editor, the selected object draws each
 * waypoint's random range as a box.
 */
using DG.Tweening;
using UnityEngine;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using Obvaria.BlipBlop.Managers;
using System;

namespace Obvaria.BlipBlop.BlipParticles
{
    /// <summary>
    /// Builds a random waypoint path from the source (this transform unless set) toward a target
    /// on the shared DOTweenPath.
    /// </summary>
    public class PathGenerator : MonoBehaviour
    {
        /// <summary>
        /// One DOTweenPath whose waypoint list is replaced on each GeneratePath call; callers get
        /// this same instance back, and animDuration reads its duration.
        /// </summary>
        [SerializeField]
        private DOTweenPath _pathPreviewer;

        [SerializeField]
        protected Transform _source;

        [SerializeField]
        private Transform _target;

        /// <summary>
        /// Added to the target position before the offset from the source is taken, so it moves the
        /// end point in world units.
        /// </summary>
        [SerializeField]
        [InfoBox("An offset to counter objects that are not centered in their GameObjects.")]
        private Vector2 _targetEndOffset;

        [System.Serializable]
        public class WayPointData
        {
            /// <summary>
            /// Fraction of the source-to-target offset where the waypoint's centre line sits;
            /// rangeX and rangeY hold min in x and max in y, and a random value between them is
            /// added.
            /// </summary>
            [PropertyRange(0, 1)]
            public float pathPercent;
            public Vector2 rangeX;
            public Vector2 rangeY;
        }


        [SerializeField]
        [TableList]
        [InfoBox("Path Percent:\tThe percent along the path the way point should live." +
                 "\nRange X:\t\tThe min and max range for the x position of the way point." +
                 "\nRange Y:\t\tThe min and max range for the y position of the way point.")]
        private List<WayPointData> _wayPoints;

        /// <summary>
        /// Set by Trigger and read by subclasses when they hand the callback on.
        /// </summary>
        protected Action _callback;

        [SerializeField]
        [InfoBox("Should the path be forced to travel according to start point sign value. Which means, if the" +
                 "start point is positive any subsequent way points will have to live in the positive realm.")]
        private bool _isCheckingSign = true;



        public float animDuration
        {
            get { return _pathPreviewer.duration;  }
        }

        /// <summary>
        /// Draws one wire box per waypoint covering the area its random range can reach. For source
        /// (0,0), target (10,0), pathPercent 0.5 and rangeX (-1,3), the centre x is 0 + 5 - 1 + 2 =
        /// 6 and the width is 4, so the box spans 4 to 8, matching GeneratePath's 5 plus
        /// Random.Range(-1,3).
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            if (_target == null)
            {
                return;
            }

            Gizmos.color = Color.cyan;

            if (_source == null)
            {
                _source = this.transform;
            }
            else
            {
                // In the editor this moves the object onto the source, so the gizmos below, which
                // read this transform, start from the source position.
                if (_source != transform)
                {
                    transform.position = _source.position;
                }
            }

            float sPosX = transform.position.x;
            float sPosY = transform.position.y;

            // The target values here are offsets from the start, not world positions, so
            // pathPercent scales the distance travelled.
            float tPosX = _target.position.x + _targetEndOffset.x - sPosX;
            float tPosY = _target.position.y + _targetEndOffset.y - sPosY;

            for (int i = 0, imax = _wayPoints.Count; i < imax; ++i)
            {
                WayPointData wpData = _wayPoints[i];

                Vector3 center = new Vector3(
                   sPosX + (tPosX * wpData.pathPercent + wpData.rangeX.x) + (wpData.rangeX.y - wpData.rangeX.x) * 0.5f,
                   sPosY + (tPosY * wpData.pathPercent + wpData.rangeY.x) + (wpData.rangeY.y - wpData.rangeY.x) * 0.5f,
                   transform.position.z
               );

                Vector3 size = new Vector3(
                    wpData.rangeX.y - wpData.rangeX.x,
                    wpData.rangeY.y - wpData.rangeY.x, 
                    0f
                );

                Gizmos.DrawWireCube(center, size);
            }
        }

        /// <summary>
        /// Only records the callback; subclasses build on this and must call it first so _callback
        /// is set before they read it.
        /// </summary>
        [Button(ButtonStyle.FoldoutButton)]
        public virtual void Trigger(Action callback=null)
        {
            _callback = callback;
        }

        /// <summary>
        /// Returns the shared previewer with one new random waypoint per entry, in list order. For
        /// source (2,1), target (12,1), no end offset, pathPercent 0.3 and rangeX (-1,1), posX is 2
        /// + 3 + a value in [-1,1], so it falls between 4 and 6.
        /// </summary>
        [Button(ButtonStyle.FoldoutButton)]
        protected virtual DOTweenPath GeneratePath()
        {
            List<Vector3> wayPoints = new List<Vector3>();

            if (_source == null)
            {
                _source = this.transform;
            }

            // Both the start and the offset come from _source.
            float sPosX = _source.position.x;
            float sPosY = _source.position.y;

            float tPosX = _target.position.x + _targetEndOffset.x - sPosX;
            float tPosY = _target.position.y + _targetEndOffset.y - sPosY;

            int numCreate = _wayPoints.Count;

            Vector3 newPos = new Vector3();

            for (int i = 0; i < numCreate; ++i)
            {
                WayPointData wpData = _wayPoints[i];

                float posX = sPosX + (tPosX * wpData.pathPercent + UnityEngine.Random.Range(wpData.rangeX.x, wpData.rangeX.y));

                // Each x takes the start point's sign. These are world x values, not offsets, so
                // for example -3 from a start at 2 becomes 3.
                if (_isCheckingSign)
                {
                    // Mathf.Sign returns 1 for zero, so a start at x 0 counts as positive and only
                    // negative waypoint x values are flipped.
                    if (Mathf.Sign(posX) != Mathf.Sign(sPosX))
                    {
                        posX *= -1;
                    }
                }

                // Only x is sign-checked; y always keeps its computed value.
                float posY = sPosY + (tPosY * wpData.pathPercent + UnityEngine.Random.Range(wpData.rangeY.x, wpData.rangeY.y));

                // Depth comes from this object's transform, not from the source.
                newPos = new Vector3(posX, posY, transform.position.z);

                wayPoints.Add(newPos);
            }

            // This replaces the previous waypoints but does not start the tween.
            _pathPreviewer.wps = wayPoints;

            return _pathPreviewer;
        }
    }
}
