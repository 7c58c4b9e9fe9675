// Stand-in for the engine's Camera, Screen and Physics (UnityEngine). A camera is orthographic: the
// Screen (1080 x 1920 pixels) shows 2 * orthographicSize world units of height centred on the
// camera's position, looking along +z; the mappings are exact inverses. There are no colliders, so
// Physics.Raycast never hits.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static readonly List<Camera> s_all = new List<Camera>();

        public float orthographicSize = 5f;

        public Camera() { s_all.Add(this); }

        /// <summary>The first active and enabled camera whose GameObject is tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                s_all.RemoveAll(c => c.destroyed);
                foreach (Camera c in s_all)
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        float PixelsPerUnit => Screen.height / (2f * orthographicSize);
        float ViewWidth => 2f * orthographicSize * Screen.width / Screen.height;

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float ppu = PixelsPerUnit;
            return new Vector3((position.x - c.x) * ppu + Screen.width / 2f, (position.y - c.y) * ppu + Screen.height / 2f, position.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float ppu = PixelsPerUnit;
            return new Vector3((position.x - Screen.width / 2f) / ppu + c.x, (position.y - Screen.height / 2f) / ppu + c.y, position.z + c.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3((position.x - c.x) / ViewWidth + .5f, (position.y - c.y) / (2f * orthographicSize) + .5f, position.z - c.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3((position.x - .5f) * ViewWidth + c.x, (position.y - .5f) * 2f * orthographicSize + c.y, position.z + c.z);
        }

        /// <summary>From the screen point on the camera's plane, straight along +z.</summary>
        public Ray ScreenPointToRay(Vector3 pos) => new Ray(ScreenToWorldPoint(new Vector3(pos.x, pos.y, 0f)), Vector3.forward);
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            return false;
        }
    }
}
