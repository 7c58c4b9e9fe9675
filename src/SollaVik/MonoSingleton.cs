using UnityEngine;

namespace SollaVik
{
    /// <summary>
    /// A behaviour reachable through the static instance, which the last one to wake sets.
    /// </summary>
    public abstract class MonoSingleton<M> : MonoBehaviour where M : MonoSingleton<M>
    {
        public static M instance { get; private set; }

        protected virtual void Awake()
        {
            instance = (M) this;
            Initialise();
        }

        /// <summary>
        /// Keeps the object across scene loads; subclasses that override this decide whether to call it.
        /// </summary>
        public virtual void Initialise()
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}
