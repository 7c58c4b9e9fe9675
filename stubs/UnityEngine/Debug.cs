// Stand-in for the engine's Debug and Gizmos (UnityEngine): log lines go to standard error; nothing
// is drawn.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogError(object message, Object context) => Write("Error: ", message);

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }

        static void Write(string level, object message) => Console.Error.WriteLine(level + message);
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
