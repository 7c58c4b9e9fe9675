// Stand-in for the engine's PlayerPrefs and JsonUtility (UnityEngine). PlayerPrefs is a JSON object
// file: its path comes from the environment variable PLAYERPREFS_FILE, else "PlayerPrefs.json" in the
// working folder; it is read on first use and again when the path changes, and written on every
// change. JsonUtility is Newtonsoft.Json taking the fields the engine's serializer takes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string s_path;
        static JObject s_data;

        static JObject Data
        {
            get
            {
                string file = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
                string path = Path.GetFullPath(string.IsNullOrEmpty(file) ? "PlayerPrefs.json" : file);
                if (s_data == null || path != s_path)
                {
                    s_path = path;
                    try { s_data = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject(); }
                    catch (JsonException) { s_data = new JObject(); }
                }
                return s_data;
            }
        }

        internal static void Forget() => s_data = null;

        public static bool HasKey(string key) => Data.ContainsKey(key);

        public static string GetString(string key) =>
            Data[key] is JValue v && v.Type == JTokenType.String ? (string)v : "";

        public static void SetString(string key, string value)
        {
            Data[key] = value ?? "";
            Save();
        }

        public static void DeleteKey(string key)
        {
            if (Data.Remove(key)) Save();
        }

        public static void Save()
        {
            JObject data = Data;
            File.WriteAllText(s_path, data.ToString());
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
        };

        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, Formatting.None, s_settings);

        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, s_settings);

        /// <summary>Public and [SerializeField] instance fields, not [NonSerialized], no properties; engine
        /// object references and delegates are left out.</summary>
        sealed class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                var members = new List<MemberInfo>();
                foreach (FieldInfo f in Serial.Fields(type))
                    if (!typeof(Object).IsAssignableFrom(f.FieldType) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        members.Add(f);
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }
    }
}
