namespace SollaVik
{
    /// <summary>
    /// Short name for GameLogger's static log methods.
    /// </summary>
    public static class D
    {
        public static void Log<T>(T msg) => GameLogger.Log(msg);
        public static void LogWarning<T>(T msg) => GameLogger.LogWarning(msg);
        public static void LogError<T>(T msg, object target = null) => GameLogger.LogError(msg, target);
    }
}
