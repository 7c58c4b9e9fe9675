using System.Collections.Generic;
using UnityEngine;

namespace SollaVik
{
    /// <summary>
    /// A fixed number of copies of a prefab, kept inactive under a parent until spawned.
    /// </summary>
    public class ObjectPool<T> where T : Component
    {
        private Transform _parent;
        private T _prefab;
        private int _size;
        /// <summary>
        /// When set, Spawn activates the object it hands out; otherwise the caller does.
        /// </summary>
        private bool _isActivatingOnSpawn;

        private int _numCreated;
        private List<T> _free = new List<T>();

        public ObjectPool(Transform parent, T prefab, int size, bool isActivatingOnSpawn)
        {
            _parent = parent;
            _prefab = prefab;
            _size = size;
            _isActivatingOnSpawn = isActivatingOnSpawn;
        }

        /// <summary>
        /// Creates the copies still missing, each inactive under the parent.
        /// </summary>
        public void Fill()
        {
            for (; _numCreated < _size; ++_numCreated)
            {
                T item = Object.Instantiate(_prefab, _parent);
                item.gameObject.SetActive(false);
                _free.Add(item);
            }
        }

        /// <summary>
        /// False, with item null, when every copy is in use.
        /// </summary>
        public bool Spawn(out T item)
        {
            int last = _free.Count - 1;
            if (last < 0)
            {
                item = null;
                return false;
            }

            item = _free[last];
            _free.RemoveAt(last);

            if (_isActivatingOnSpawn)
                item.gameObject.SetActive(true);

            return true;
        }

        /// <summary>
        /// Deactivates the item and makes it free again; an item already free is ignored.
        /// </summary>
        public void Despawn(T item)
        {
            if (_free.Contains(item))
                return;

            item.gameObject.SetActive(false);
            _free.Add(item);
        }
    }
}
