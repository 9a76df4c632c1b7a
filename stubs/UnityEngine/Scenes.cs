// Stand-in for UnityEngine.SceneManagement: the host's build settings map names, paths and build indexes
// to scene builders; a load destroys the last scene's objects (not DontDestroyOnLoad ones), builds the new
// one and raises activeSceneChanged. LoadSceneAsync completes on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal int m_Handle;
        public int buildIndex => SceneManager.Entry(m_Handle)?.Index ?? -1;
        public string name => SceneManager.Entry(m_Handle)?.Name;
        public string path => SceneManager.Entry(m_Handle)?.Path;
    }

    public static class SceneManager
    {
        internal class BuildScene { public int Index; public string Name; public string Path; public Action Build; }

        static readonly List<BuildScene> s_Build = new List<BuildScene>();
        static readonly Dictionary<int, BuildScene> s_Loaded = new Dictionary<int, BuildScene>();
        static int s_NextHandle = 1;
        internal static int s_ActiveHandle;
        static Action s_Pending;

        public static event UnityAction<Scene, Scene> activeSceneChanged;

        /// <summary>Build settings: index, name and path (e.g. "!Army/Army") of a scene, and the code that builds it.</summary>
        public static void AddToBuild(string name, string path, Action build)
        {
            s_Build.Add(new BuildScene { Index = s_Build.Count, Name = name, Path = path ?? name, Build = build });
        }

        /// <summary>Forgets the build settings and the loaded scenes, for a new world.</summary>
        public static void Reset()
        {
            s_Build.Clear(); s_Loaded.Clear(); s_ActiveHandle = 0; s_Pending = null;
        }

        internal static BuildScene Entry(int handle) => s_Loaded.TryGetValue(handle, out var e) ? e : null;
        internal static Scene GetSceneByHandle(int handle) => new Scene { m_Handle = handle };
        public static Scene GetActiveScene() => new Scene { m_Handle = s_ActiveHandle };

        static BuildScene Find(string nameOrPath) =>
            s_Build.FirstOrDefault(s => s.Name == nameOrPath || s.Path == nameOrPath || s.Path.EndsWith("/" + nameOrPath))
            ?? throw new ArgumentException("Scene '" + nameOrPath + "' couldn't be loaded because it has not been added to the build settings");

        public static void LoadScene(string sceneName) => Queue(Find(sceneName));
        public static void LoadScene(int buildIndex) => Queue(s_Build[buildIndex]);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Queue(Find(sceneName), op);
            return op;
        }
        public static AsyncOperation LoadSceneAsync(int buildIndex)
        {
            var op = new AsyncOperation();
            Queue(s_Build[buildIndex], op);
            return op;
        }

        static void Queue(BuildScene scene, AsyncOperation op = null)
        {
            s_Pending = () => { Load(scene); op?.Complete(); };
        }

        /// <summary>Runs a load that was asked for, at the start of the next frame.</summary>
        internal static bool RunPendingLoad()
        {
            var pending = s_Pending;
            if (pending == null) return false;
            s_Pending = null;
            pending();
            return true;
        }

        /// <summary>Loads a scene now (the host's first scene).</summary>
        public static void LoadNow(string nameOrIndex)
        {
            Load(int.TryParse(nameOrIndex, out int i) ? s_Build[i] : Find(nameOrIndex));
        }

        static void Load(BuildScene scene)
        {
            var old = GetActiveScene();
            Engine.DestroyScene();
            s_Loaded.Remove(old.m_Handle);
            int handle = s_NextHandle++;
            s_Loaded[handle] = scene;
            s_ActiveHandle = handle;
            Engine.Build(scene.Build);
            activeSceneChanged?.Invoke(old, GetActiveScene());
        }
    }
}
