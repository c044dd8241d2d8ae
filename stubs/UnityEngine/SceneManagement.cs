// A stand-in for UnityEngine.SceneManagement: the scenes that the host registers, loaded by name.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string sceneName;
        public string name => sceneName;
        public bool isLoaded => sceneName != null && !SceneManager.unloading;
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string active, pending;
        static AsyncOperation pendingAsync;
        internal static bool unloading;

        public static Scene GetActiveScene() => new Scene { sceneName = active };
        public static void LoadScene(string sceneName)
        {
            // An unregistered name throws here, unlike Unity, which logs an error and loads
            // nothing.
            if (!scenes.ContainsKey(sceneName)) throw new ArgumentException("Scene '" + sceneName + "' is not registered");
            pending = sceneName;
        }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            LoadScene(sceneName);
            pending = null;
            pendingAsync = new AsyncOperation(sceneName);
            return pendingAsync;
        }

        // Runs at the end of a frame: what is not kept is torn down and the scene built in its place.
        internal static void LoadPending()
        {
            if (pendingAsync != null && pendingAsync.Tick())
            {
                pending = pendingAsync.scene;
                pendingAsync = null;
            }
            if (pending == null) return;
            string name = pending;
            pending = null;
            Load(name);
        }

        internal static void Load(string name)
        {
            Console.WriteLine("Loading scene " + name);
            unloading = true;
            Engine.Unload();
            unloading = false;
            active = name;
            Engine.BeginDeferred();
            scenes[name]();
            Engine.EndDeferred();
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal readonly string scene;
        float loaded;
        internal AsyncOperation(string scene) { this.scene = scene; }
        public bool allowSceneActivation { get; set; } = true;
        public float progress => isDone ? 1 : Mathf.Min(loaded, 0.9f);
        public bool isDone { get; private set; }

        // Loading takes a few frames; activation waits at 0.9 until allowed.
        internal bool Tick()
        {
            // Progress grows by a fixed 0.3 per call, so a load always takes three frames, unlike
            // Unity, where it depends on the load.
            loaded += 0.3f;
            if (loaded < 0.9f || !allowSceneActivation) return false;
            isDone = true;
            return true;
        }
    }
}
