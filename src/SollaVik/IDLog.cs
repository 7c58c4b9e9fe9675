/*
 * Declares logging at three levels, each taking a message of any type.
 */
namespace SollaVik
{
    public interface IDLog
    {
        void Log<T>(T msg);

        void LogWarning<T>(T msg);

        void LogError<T>(T msg);
    }
}
