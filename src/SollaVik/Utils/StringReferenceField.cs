/*
 * Serializable asset references that store a Resources path and load the asset on demand, either
 * at once or over frames. The concrete subclasses fix the asset type so the field can be
 * serialized.
 */
using System;
using System.Collections;
using Sirenix.OdinInspector;
using UnityEngine;
using Object = UnityEngine.Object;
using SollaVik.Helpers;

namespace SollaVik.Utils
{
    [Serializable]
    public class StringReferenceMaterial : StringReferenceField<Material> {}

    [Serializable]
    public class StringReferenceTexture2D : StringReferenceField<Texture2D> {}

    [Serializable]
    public class StringReferenceSprite : StringReferenceField<Sprite> {}

    [Serializable]
    public class StringReferenceGameObject : StringReferenceField<GameObject> {}

    [Serializable]
    public abstract class StringReferenceField<T> where T : Object
    {
        /// <summary>
        /// Path relative to a Resources folder, as Resources.Load expects; it cannot be edited in
        /// edit mode.
        /// </summary>
        [DisableInEditorMode]
        public string path;
        
        /// <summary>
        /// Loads again on every read.
        /// </summary>
        public T Value => GetValue();

        public T GetValue()
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            return Resources.Load<T>(path);
        }

        /// <summary>
        /// With an empty path the callback runs at once with null; otherwise it runs later, from a
        /// coroutine on CoroutineHelper.Instance.
        /// </summary>
        public void GetValueAsync(Action<T> callback)
        {
            if (string.IsNullOrEmpty(path))
            {
                callback(null);
                return;
            }

            CoroutineHelper.Instance.StartCoroutine(loadAssetAsyncRoutine(callback));
        }

        private IEnumerator loadAssetAsyncRoutine(Action<T> callback)
        {
            var load = Resources.LoadAsync<T>(path);
            // Polls each frame until the load request reports done.
            while (!load.isDone)
            {
                yield return null;
            }

            // The cast gives null when nothing was found at the path or the asset is not a T.
            callback(load.asset as T);
        }
    }
}
