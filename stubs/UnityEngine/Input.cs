// Stand-in for the engine's touch input and layers (UnityEngine). Touches are what the caller sets
// with Input.SetTouches (stand-in API); they last for the next Engine.Step only.
using System;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static Touch[] s_touches = Array.Empty<Touch>();

        public static bool multiTouchEnabled { get; set; }
        public static int touchCount => s_touches.Length;
        public static Touch GetTouch(int index) => s_touches[index];

        /// <summary>The touches of the next frame; cleared at the end of it.</summary>
        public static void SetTouches(params Touch[] touches) => s_touches = touches ?? Array.Empty<Touch>();
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        /// <summary>The engine's built-in UI layer; -1 for any other name.</summary>
        public static int NameToLayer(string layerName) => layerName == "UI" ? 5 : -1;
    }
}
