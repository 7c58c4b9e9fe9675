namespace SollaVik
{
    /// <summary>
    /// Discards every message.
    /// </summary>
    public class DevNullLogger : IDLog
    {
        public void Log<T>(T msg) { }

        public void LogWarning<T>(T msg) { }

        public void LogError<T>(T msg) { }
    }
}
