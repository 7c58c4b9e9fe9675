using System;

namespace SollaVik
{
    /// <summary>
    /// Hands every message to the given action: the level name ("Log", "LogWarning" or "LogError")
    /// and the message as the one argument.
    /// </summary>
    public class DevActionLogger : IDLog
    {
        private Action<string, object[]> _log;

        public DevActionLogger(Action<string, object[]> log)
        {
            _log = log;
        }

        public void Log<T>(T msg) => Send("Log", msg);

        public void LogWarning<T>(T msg) => Send("LogWarning", msg);

        public void LogError<T>(T msg) => Send("LogError", msg);

        private void Send(string level, object msg)
        {
            if (_log != null)
                _log(level, new object[] { msg });
        }
    }
}
