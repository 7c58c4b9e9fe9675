// Stand-in for the engine's base Object (UnityEngine): names, Instantiate (a copy of a GameObject
// tree whose references to the original's own parts point at the copy's), DontDestroyOnLoad,
// FindObject(s)OfType, and a destroyed object comparing equal to null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Gives engine objects an identity, fake-null equality and tree copying. Instantiate first
    /// uses CloneTree to build empty copies of every GameObject and component, keeping
    /// original-to-copy pairs in a map keyed by reference. It then fills each copy through Serial,
    /// which points references found in that map at their copies. Serial also decides, per cached
    /// type, which fields count as serialized, and fills null ones with defaults.
    /// </summary>
    public class Object
    {
        static int s_nextId;
        readonly int _id = ++s_nextId;
        internal string _name = "";
        internal bool destroyed;

        public string name
        {
            get { return this is Component c ? c.gameObject._name : _name; }
            set { if (this is Component c) c.gameObject._name = value; else _name = value; }
        }

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => _id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>Copies the GameObject tree (with every component) of a GameObject or component;
        /// the copy's root is named "NAME(Clone)"; Awake/OnEnable run if it is active.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            // Only a GameObject or component is accepted, so a ScriptableObject throws here,
            // whereas the engine's Instantiate copies any Object, ScriptableObject assets
            // included.
            if (IsNull(src)) throw new ArgumentException("Instantiate: only a live GameObject or component can be copied");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<Component>();
            GameObject root = CloneTree(src, map, pairs);
            for (int i = 0; i < pairs.Count; i++)
            {
                Component from = pairs[i], to = (Component)map[from];
                if (from is Transform t) ((Transform)to).CopyValues(t);
                else Serial.CopyFields(from, to, map, 0);
                if (from is Behaviour b) ((Behaviour)to)._enabled = b._enabled;
            }
            root._name = src._name + "(Clone)";
            if (parent != null) root.transform.Link(parent);
            GameObject.SyncTree(root);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<Component> pairs)
        {
            var go = new GameObject(src._name, false) { layer = src.layer, tag = src.tag };
            go._activeSelf = src._activeSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            pairs.Add(src.transform);
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy._go = go;
                go.components.Add(copy);
                map[c] = copy;
                pairs.Add(c);
            }
            foreach (Transform child in src.transform._children)
                CloneTree(child.gameObject, map, pairs).transform.Link(go.transform);
            return go;
        }

        /// <summary>Keeps a root object (and its tree) across SceneManager.LoadScene.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(go)) return;
            if (go.transform._parent != null) Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects ('" + go.name + "' has a parent).");
            // In this stub, kept is set even on a child after the warning; the engine only warns
            // and keeps nothing for a non-root object.
            go.kept = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in GameObject.AllLive())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (go is T g) found.Add(g);
                foreach (Component c in go.components)
                    if (c is T t && !c.destroyed) found.Add(t);
            }
            return found.ToArray();
        }
    }

    /// <summary>What the engine's serializer sees of a class: per-type field caches, the defaults it
    /// gives to null fields, and copies of field values for Instantiate.</summary>
    internal static class Serial
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, FieldInfo[]> s_defaults = new Dictionary<Type, FieldInfo[]>();

        internal static bool IsBase(Type t) => t == typeof(object) || t == typeof(Object) || t == typeof(Component) ||
            t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);

        /// <summary>Public or [SerializeField] fields, not [NonSerialized] nor readonly, base classes first;
        /// every such field of the stand-ins' own classes (their state is serialized by the engine).</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            if (s_fields.TryGetValue(type, out FieldInfo[] r)) return r;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsBase(t); t = t.BaseType)
            {
                int at = 0;
                foreach (FieldInfo f in t.GetFields(Flags))
                    if (!f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Assembly == typeof(Object).Assembly))
                        list.Insert(at++, f);
            }
            return s_fields[type] = list.ToArray();
        }

        internal static bool IsSerialClass(Type t) => t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) &&
            t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t);

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static object New(Type t)
        {
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t == typeof(string)) return "";
            if (IsList(t)) return Activator.CreateInstance(t);
            if (!IsSerialClass(t)) return null;
            return t.GetConstructor(Flags & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>As the serializer leaves them: no null list, array or [Serializable] class field, nor
        /// string field of the game's classes.</summary>
        internal static void ApplyDefaults(object o, int depth = 0)
        {
            Type type = o.GetType();
            if (!s_defaults.TryGetValue(type, out FieldInfo[] fields))
                s_defaults[type] = fields = Array.FindAll(Fields(type), f => (f.FieldType == typeof(string) && f.DeclaringType.Assembly != typeof(Object).Assembly) || f.FieldType.IsArray || IsList(f.FieldType) || IsSerialClass(f.FieldType));
            foreach (FieldInfo f in fields)
            {
                object v = f.GetValue(o);
                if (v == null) f.SetValue(o, v = New(f.FieldType));
                if (v != null && depth < 7 && IsSerialClass(v.GetType())) ApplyDefaults(v, depth + 1);
            }
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
                if (Copy(f.GetValue(from), map, depth, out object v)) f.SetValue(to, v);
        }

        /// <summary>A value as the copy gets it: references into the copied tree re-pointed, lists,
        /// arrays and [Serializable] classes copied by value; false for what is not serialized.</summary>
        static bool Copy(object v, Dictionary<Object, Object> map, int depth, out object r)
        {
            r = v;
            if (v == null || v is string) return true;
            if (v is Object o) { if (map.TryGetValue(o, out Object m)) r = m; return true; }
            Type t = v.GetType();
            // Structs are returned as they are, so Object references inside a serialized struct
            // still point at the original, where the engine points them at the copy.
            if (t.IsValueType) return true;
            if (t.IsArray || IsList(t))
            {
                Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                if (typeof(Delegate).IsAssignableFrom(e)) return false;
                var src = (IList)v;
                IList dst = t.IsArray ? Array.CreateInstance(e, src.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < src.Count; i++)
                {
                    object x = Copy(src[i], map, depth, out object y) ? y : src[i];
                    if (t.IsArray) dst[i] = x; else dst.Add(x);
                }
                r = dst;
                return true;
            }
            // Nesting stops at depth 7, below the engine's serialization depth limit of 10.
            if (depth >= 7 || !IsSerialClass(t)) return false;
            r = New(t);
            CopyFields(v, r, map, depth + 1);
            return true;
        }
    }
}
