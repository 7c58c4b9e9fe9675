/*
 * Declares enable, disable and destroy callbacks that implementing objects must provide.
 */
namespace SollaVik
{
    public interface IPoolable
    {
        void OnEnable();
        void OnDisable();
        void OnDestroy();
    }
}
