// Stand-in for the engine's scene loading (UnityEngine.SceneManagement): a scene is a builder
// registered by name (RegisterScene is the stand-in's own API); loading destroys what is not kept
// with DontDestroyOnLoad and runs the builder.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        internal static string s_pending;

        public static void RegisterScene(string name, Action build) => s_scenes[name] = build;

        /// <summary>At once outside a frame; asked inside Engine.Step, at the end of that frame.</summary>
        public static void LoadScene(string sceneName)
        {
            if (!s_scenes.ContainsKey(sceneName)) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: no such scene registered."); return; }
            s_pending = sceneName;
            if (!Engine.inStep) LoadPending();
        }

        internal static void LoadPending()
        {
            if (s_pending == null) return;
            Action build = s_scenes[s_pending];
            s_pending = null;
            GameObject.DestroyScene(false);
            build();
        }
    }
}
