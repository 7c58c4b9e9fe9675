// Stand-in for the engine's component model (UnityEngine): Component, Behaviour (enabled, messages),
// MonoBehaviour (coroutines), ScriptableObject, and Transform/RectTransform as plain stored values
// (no hierarchy maths) with parents and children.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _go;

        public GameObject gameObject => _go;
        public Transform transform => _go.transform;
        public bool CompareTag(string tag) => _go.tag == tag;

        public T GetComponent<T>() => _go.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _go.GetComponentsInChildren<T>(includeInactive);

        /// <summary>OnDisable and OnDestroy (only to a behaviour that woke), then marked destroyed.</summary>
        internal void Kill()
        {
            if (destroyed) return;
            if (this is Behaviour b)
            {
                b.Disable();
                if (b.awoken) Engine.Send(b, b.M.onDestroy);
            }
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true, awoken, live, started, queued;
        Messages _m;
        internal Messages M => _m ??= Messages.Of(GetType());

        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; if (awoken) Sync(); }
        }

        /// <summary>Enabled, active in the hierarchy, and sent OnEnable.</summary>
        public bool isActiveAndEnabled => live;

        /// <summary>Awake on first activation, then OnEnable/OnDisable as activation and enabled say;
        /// coroutines stop when the object goes inactive.</summary>
        internal void Sync()
        {
            if (destroyed) return;
            bool active = _go.activeInHierarchy;
            if (active && !awoken)
            {
                awoken = true;
                Engine.Send(this, M.awake);
                active = !destroyed && _go.activeInHierarchy;
            }
            SetLive(active && _enabled);
            if (!active && this is MonoBehaviour mb) mb.StopAllCoroutines();
        }

        internal void Disable()
        {
            SetLive(false);
            if (this is MonoBehaviour mb) mb.StopAllCoroutines();
        }

        void SetLive(bool value)
        {
            if (live == value) return;
            live = value;
            if (value) { Engine.Register(this); Engine.Send(this, M.onEnable); }
            else { Engine.Unregister(this); Engine.Send(this, M.onDisable); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal List<Coroutine> routines;

        /// <summary>Runs the routine at once up to its first yield, as the engine does.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (!_go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this, routine = routine };
            (routines ??= new List<Coroutine>()).Add(c);
            Engine.coroutines.Add(c);
            Engine.Advance(c);
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) routine.Finish();
        }

        public void StopAllCoroutines()
        {
            if (routines == null || routines.Count == 0) return;
            foreach (Coroutine c in routines.ToArray()) c.Finish();
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        /// <summary>Serializer defaults, then Awake and OnEnable.</summary>
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Serial.ApplyDefaults(so);
            Messages m = Messages.Of(type);
            Engine.Send(so, m.awake);
            Engine.Send(so, m.onEnable);
            return so;
        }
    }

    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();

        /// <summary>
        /// position is a plain stored value in this stub, so moving or reparenting a parent leaves
        /// its children where they are, whereas in Unity a child's world position follows its
        /// parent.
        /// </summary>
        public Vector3 position { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        /// <summary>
        /// parent is read-only here, while in Unity assigning transform.parent reparents the
        /// object.
        /// </summary>
        public Transform parent => _parent;

        public void SetParent(Transform parent) => SetParent(parent, true);

        /// <summary>Positions are kept as stored; (de)activation messages follow the new parent.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            // worldPositionStays is ignored and no position changes here; in Unity, false keeps
            // the local position, so the world position moves with the new parent.
            bool was = _go.activeInHierarchy;
            Link(parent);
            if (was != _go.activeInHierarchy) GameObject.SyncTree(_go);
        }

        internal void Link(Transform parent)
        {
            if (ReferenceEquals(parent, _parent)) return;
            if (_parent != null) Engine.RemoveRef(_parent._children, this);
            _parent = parent;
            if (parent != null) parent._children.Add(this);
        }

        internal virtual void CopyValues(Transform t)
        {
            position = t.position;
            localScale = t.localScale;
        }
    }

    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// anchoredPosition and sizeDelta are kept apart from position here, while in Unity
        /// changing the anchored position moves the transform.
        /// </summary>
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }

        internal override void CopyValues(Transform t)
        {
            base.CopyValues(t);
            if (t is RectTransform r) { anchoredPosition = r.anchoredPosition; sizeDelta = r.sizeDelta; }
        }
    }
}
