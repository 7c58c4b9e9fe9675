/*
 * Sends game log, warning and error messages both to the Unity console and to a replaceable
 * logger, which is a DevNullLogger until SetLogger installs another.
 */
namespace SollaVik
{
    public class GameLogger
    {
        private static IDLog _instance;

        public static IDLog Instance
        {
            get
            {
                // The default is created on the first read, so logging before any SetLogger call
                // still has a target.
                if (_instance == null)
                    _instance = new DevNullLogger();

                return _instance;
            }
            private set => _instance = value;
        }

        /// <summary>
        /// Passing null is accepted; the next read of Instance then creates a new DevNullLogger.
        /// </summary>
        public static void SetLogger(IDLog logger) => Instance = logger;
        public static void SetLogger(System.Action<string, object[]> log) => Instance = new DevActionLogger(log);

        // Each message goes to the engine console and to the logger set with SetLogger.
        public static void Log<T>(T msg, object target = null) { UnityEngine.Debug.Log(msg); Instance.Log(msg); }
        /// <summary>
        /// Shorthand that forwards with no target argument.
        /// </summary>
        public static void Warn<T>(T msg) => LogWarning(msg);
        public static void LogWarning<T>(T msg, object target = null) { UnityEngine.Debug.LogWarning(msg); Instance.LogWarning(msg); }
        public static void Err<T>(T msg) => LogError(msg);
        public static void LogError<T>(T msg, object target = null) { UnityEngine.Debug.LogError(msg); Instance.LogError(msg); }
    }
}
