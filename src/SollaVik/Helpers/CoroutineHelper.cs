using UnityEngine;

namespace SollaVik.Helpers
{
    /// <summary>
    /// Runs coroutines for code that has no behaviour of its own. Made on first use on its own
    /// object, kept across scene loads, and made again if destroyed.
    /// </summary>
    public class CoroutineHelper : MonoBehaviour
    {
        private static CoroutineHelper _instance;

        public static CoroutineHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject go = new GameObject("CoroutineHelper");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<CoroutineHelper>();
                }

                return _instance;
            }
        }
    }
}
