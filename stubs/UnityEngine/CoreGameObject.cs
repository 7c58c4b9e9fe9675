// Stand-in for the engine's GameObject (UnityEngine): a named, taggable object holding components, with
// a RectTransform as its transform, activation that sends Awake/OnEnable/OnDisable through the tree,
// and the component lookups the game calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        static readonly List<GameObject> s_all = new List<GameObject>();
        static readonly Dictionary<Type, Type[]> s_required = new Dictionary<Type, Type[]>();

        internal readonly List<Component> components = new List<Component>();
        internal bool _activeSelf = true, kept;

        /// <summary>
        /// Any layer number is accepted here, while Unity accepts only 0 to 31 and logs an error
        /// otherwise.
        /// </summary>
        public int layer;
        /// <summary>
        /// Any string can be assigned as the tag here; Unity throws when the tag is not defined in
        /// the project.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components) AddComponent(t);
        }

        /// <summary>An asset (Resources.Load) is in no scene: not listed, never loaded away.</summary>
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            // Every object starts with a RectTransform in this stub, whereas a new Unity
            // GameObject gets a plain Transform.
            components.Add(new RectTransform { _go = this });
            if (!asset) s_all.Add(this);
        }

        /// <summary>Every GameObject not destroyed, in creation order (assets excluded).</summary>
        internal static IEnumerable<GameObject> AllLive()
        {
            for (int i = 0; i < s_all.Count; i++)
                if (!s_all[i].destroyed) yield return s_all[i];
        }

        internal static void Compact() => s_all.RemoveAll(g => g.destroyed);

        public Transform transform => (Transform)components[0];
        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                for (Transform t = transform; t != null; t = t._parent)
                    if (!t._go._activeSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value || destroyed) return;
            _activeSelf = value;
            SyncTree(this);
        }

        /// <summary>Brings every behaviour of the tree in line with its activation, parent before
        /// children, components in the order they were added.</summary>
        internal static void SyncTree(GameObject go)
        {
            for (int i = 0; i < go.components.Count; i++)
                if (go.components[i] is Behaviour b) b.Sync();
            List<Transform> kids = go.transform._children;
            if (kids.Count == 0) return;
            foreach (Transform child in kids.ToArray())
                if (child._parent == go.transform) SyncTree(child._go);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds the [RequireComponent] types first; Awake/OnEnable at once when active.</summary>
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            if (!s_required.TryGetValue(type, out Type[] required))
            {
                var req = new List<Type>();
                foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                    req.Add(rc.requiredType);
                s_required[type] = required = req.ToArray();
            }
            foreach (Type r in required)
                if (GetComponent(r) == null) AddComponent(r);
            var c = (Component)Activator.CreateInstance(type, true);
            c._go = this;
            components.Add(c);
            Serial.ApplyDefaults(c);
            if (c is Behaviour b) b.Sync();
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t && !c.destroyed) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        /// <summary>Depth first, this object first; inactive objects only when asked.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            foreach (Component c in go.components)
                if (c is T t && !c.destroyed) found.Add(t);
            foreach (Transform child in go.transform._children)
                if (includeInactive || child._go._activeSelf) Collect(child._go, includeInactive, found);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t._parent)
            {
                T c = t._go.GetComponent<T>();
                if (c != null && t._go.activeInHierarchy) return c;
            }
            return default;
        }

        /// <summary>OnDisable, then OnDestroy (to what had woken), for the whole tree of a root.</summary>
        internal void DestroyNow()
        {
            if (destroyed) return;
            var tree = new List<GameObject>();
            Gather(this, tree);
            foreach (GameObject go in tree)
                foreach (Component c in go.components.ToArray())
                    if (c is Behaviour b) b.Disable();
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.components.ToArray()) c.Kill();
                go.destroyed = true;
            }
        }

        static void Gather(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform._children) Gather(child._go, tree);
        }

        /// <summary>Roots not kept with DontDestroyOnLoad (all roots when everything goes).</summary>
        internal static void DestroyScene(bool everything)
        {
            foreach (GameObject go in s_all.ToArray())
                if (!go.destroyed && go.transform._parent == null && (everything || !go.kept)) go.DestroyNow();
            Compact();
        }
    }
}
