/*
 * Camera helpers that work from a lazily cached main camera. They measure how many screen pixels
 * one world unit spans at a given point, and convert a screen position to a world point by casting
 * a ray from that camera onto a plane.
 */
using UnityEngine;

namespace SollaVik.Utils
{
    public static class CameraUtils
    {
        private static float _currentScreenHeightOfOneWorldMeter;
        private static Camera _c;

        /// <summary>
        /// Caches Camera.main on first read; a destroyed camera compares equal to null, so it is
        /// looked up again. The setter replaces it.
        /// </summary>
        public static Camera mainCamera
        {
            get
            {
                if (_c == null)
                {
                    _c = Camera.main;
                }

                return _c;
            }

            set
            {
                _c = value;
            }
        }

        public static Camera currentScreenHeightOfOneWorldMeter { get; private set; }

        public static float GetScreenHeightOfOneWorldMeter(Vector3 position)
        {
            return GetScreenHeightOfOneWorldMeter(mainCamera, position);
        }

        /// <summary>
        /// Gives the pixel distance between the screen projections of a point and the point one
        /// unit above it, so under perspective the result shrinks as the point moves farther from
        /// the camera.
        /// </summary>
        public static float GetScreenHeightOfOneWorldMeter(Camera camera, Vector3 position)
        {
            return Vector3.Distance(camera.WorldToScreenPoint(position), camera.WorldToScreenPoint(position + Vector3.up));
        }

        public static Vector3 ScreenToWorldPosition(Vector2 screenpos, float zDepth = 0f)
        {
            // A plane with normal (0,0,-1) and distance d holds the points where -z + d = 0, so
            // this plane lies at z = zDepth.
            return ScreenToWorldPosition(screenpos, new Plane(Vector3.back, zDepth));
        }

        public static Vector3 ScreenToWorldPosition(Vector2 screenpos, Plane plane)
        {
            Ray ray = mainCamera.ScreenPointToRay(screenpos);
            float hitDist;

            if (plane.Raycast(ray, out hitDist))
            {
                return ray.GetPoint(hitDist);
            }

            // Plane.Raycast fails when the ray is parallel to the plane or meets it behind the
            // camera; the zero vector returned then can't be told apart from a real hit at the
            // origin.
            return Vector3.zero;
        }
    }
}
