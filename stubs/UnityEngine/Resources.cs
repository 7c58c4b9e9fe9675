// Stand-in for the engine's Resources and plain assets (UnityEngine): assets are files under
// "Resources/" beside the build. A TextAsset reads "<path>.json" or "<path>.txt"; any other asset
// type is a blank placeholder when some file "<path>.*" exists, else null. Each asset loads once.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> s_loaded = new Dictionary<(string, Type), Object>();
        internal static readonly List<ResourceRequest> s_requests = new List<ResourceRequest>();

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (s_loaded.TryGetValue((path, systemTypeInstance), out Object asset) && asset != null) return asset;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string name = Path.GetFileName(path);
            if (systemTypeInstance == typeof(TextAsset))
            {
                string found = File.Exists(file + ".json") ? file + ".json" : File.Exists(file + ".txt") ? file + ".txt" : null;
                asset = found == null ? null : new TextAsset(File.ReadAllText(found));
            }
            else
            {
                string dir = Path.GetDirectoryName(file);
                bool exists = Directory.Exists(dir) && Directory.GetFiles(dir, name + ".*").Length > 0;
                // A Component type always gives null in this stub, unlike the engine, which
                // returns that component from a loaded prefab that has one.
                if (!exists || systemTypeInstance.IsAbstract) asset = null;
                else if (systemTypeInstance == typeof(GameObject)) asset = new GameObject(name, true);
                else if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance)) asset = ScriptableObject.CreateInstance(systemTypeInstance);
                else if (typeof(Component).IsAssignableFrom(systemTypeInstance)) asset = null;
                else asset = (Object)Activator.CreateInstance(systemTypeInstance, true);
            }
            if (asset == null) return null;
            asset.name = name;
            return s_loaded[(path, systemTypeInstance)] = asset;
        }

        /// <summary>Done on the next Engine.Step.</summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            var request = new ResourceRequest { path = path, type = typeof(T) };
            s_requests.Add(request);
            return request;
        }

        internal static void CompleteRequests()
        {
            if (s_requests.Count == 0) return;
            foreach (ResourceRequest r in s_requests.ToArray())
            {
                r.asset = Load(r.path, r.type);
                r.isDone = true;
            }
            s_requests.Clear();
        }
    }

    public class ResourceRequest
    {
        internal string path;
        internal Type type;
        public bool isDone { get; internal set; }
        public Object asset { get; internal set; }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    /// <summary>Blank placeholder (no image data); the parameterless constructor is stand-in API.</summary>
    public class Sprite : Object { }

    public class Texture2D : Object { }

    public class Material : Object { }
}
