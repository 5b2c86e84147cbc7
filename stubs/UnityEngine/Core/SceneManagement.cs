// Stand-in for the Unity engine (UnityEngine.SceneManagement): a plain headless replacement, not the engine.
// There are no scene files: a host or test registers scenes (build index, name and an optional
// builder that places the scene's objects) with SceneManager.RegisterScene. A load destroys every
// root object not kept by DontDestroyOnLoad, makes the scene active, runs its builder, raises
// sceneLoaded and sends OnLevelWasLoaded(buildIndex) to the active objects.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene : IEquatable<Scene>
    {
        private readonly int m_BuildIndex;
        private readonly string m_Name;

        internal Scene(int buildIndex, string name)
        {
            m_BuildIndex = buildIndex;
            m_Name = name ?? "";
        }

        public string name { get { return m_Name; } }
        public int buildIndex { get { return m_BuildIndex; } }

        public bool Equals(Scene other) { return m_BuildIndex == other.m_BuildIndex && m_Name == other.m_Name; }
        public override bool Equals(object other) { return other is Scene s && Equals(s); }
        public override int GetHashCode() { return m_BuildIndex ^ m_Name.GetHashCode(); }
    }

    public static class SceneManager
    {
        private sealed class Entry
        {
            public string name;
            public System.Action builder;
        }

        private sealed class PendingLoad
        {
            public int index;
            public AsyncOperation operation;
        }

        private static readonly SortedDictionary<int, Entry> s_Scenes = new SortedDictionary<int, Entry>();
        private static int s_ActiveIndex;
        private static PendingLoad s_Pending;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Registers (or replaces) the scene at a build index, with a builder run when it loads.</summary>
        public static void RegisterScene(int buildIndex, string name, System.Action builder = null)
        {
            s_Scenes[buildIndex] = new Entry { name = name, builder = builder };
        }

        /// <summary>Registers a scene at the next free build index (0 first) and returns that index.</summary>
        public static int RegisterScene(string name, System.Action builder = null)
        {
            int index = 0;
            foreach (int i in s_Scenes.Keys) index = Math.Max(index, i + 1);
            RegisterScene(index, name, builder);
            return index;
        }

        public static Scene GetActiveScene()
        {
            Entry e;
            return new Scene(s_ActiveIndex, s_Scenes.TryGetValue(s_ActiveIndex, out e) ? e.name : "");
        }

        // Loads happen at the start of the next frame, as in Unity. A name not registered yet is
        // registered at the next free index; an unknown index is an error.
        public static void LoadScene(string sceneName) { Queue(IndexOf(sceneName)); }

        public static void LoadScene(int sceneBuildIndex) { Queue(sceneBuildIndex); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Queue(sceneBuildIndex); }

        private static int IndexOf(string sceneName)
        {
            foreach (KeyValuePair<int, Entry> kv in s_Scenes)
                if (string.Equals(kv.Value.name, sceneName, StringComparison.OrdinalIgnoreCase)) return kv.Key;
            return RegisterScene(sceneName);
        }

        private static AsyncOperation Queue(int index)
        {
            if (!s_Scenes.ContainsKey(index))
            {
                Debug.LogError("Cannot load scene: Invalid scene index (" + index + "). Register it with SceneManager.RegisterScene.");
                return null;
            }
            var op = new AsyncOperation();
            s_Pending = new PendingLoad { index = index, operation = op };
            return op;
        }

        internal static void ProcessPendingLoad()
        {
            PendingLoad p = s_Pending;
            if (p == null) return;
            s_Pending = null;
            foreach (GameObject go in PlayerLoop.AllGameObjects())
                if ((object)go.transform.parent == null && !go.m_Keep) PlayerLoop.DestroyNow(go);
            s_ActiveIndex = p.index;
            Entry e = s_Scenes[p.index];
            if (e.builder != null) e.builder();
            Scene scene = new Scene(p.index, e.name);
            if (sceneLoaded != null) sceneLoaded(scene, LoadSceneMode.Single);
            PlayerLoop.Broadcast("OnLevelWasLoaded", p.index);
            p.operation.Complete();
        }

        internal static void Reset()
        {
            s_Scenes.Clear();
            s_ActiveIndex = 0;
            s_Pending = null;
            sceneLoaded = null;
        }
    }
}
