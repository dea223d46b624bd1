// Stand-in for Unity's engine (UnityEngine.SceneManagement.SceneManager): loads the scenes that the start registers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    /// <summary>How a scene is loaded: replacing the loaded scenes, or beside them.</summary>
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    /// <summary>Loads and unloads scenes; a scene is a builder that the start registers by build index and path.</summary>
    public static class SceneManager
    {
        sealed class Pending { public AsyncOperation m_op; public SceneData m_entry; public LoadSceneMode m_mode; public bool m_sync; public SceneData m_unload; }

        static readonly List<SceneData> s_registered = new List<SceneData>();
        static readonly List<SceneData> s_loaded = new List<SceneData>();
        static readonly List<Pending> s_pending = new List<Pending>();
        static SceneData s_active;
        /// <summary>The scene whose builder runs (new root objects go there).</summary>
        internal static SceneData BuildingScene;
        /// <summary>The scene of the objects kept by DontDestroyOnLoad.</summary>
        internal static readonly SceneData DontDestroyScene = new SceneData(-1, "DontDestroyOnLoad", null) { m_loaded = true };

        /// <summary>Host hook of the stand-in: registers a scene as a builder of its root objects, by build index and path.</summary>
        public static void Register(int buildIndex, string path, Action build)
        {
            s_registered.RemoveAll(s => s.m_buildIndex == buildIndex || s.m_path == path);
            s_registered.Add(new SceneData(buildIndex, path, build));
        }

        /// <summary>Host hook of the stand-in: the scene being built leaves a reference field of target None (null), as a scene file can.</summary>
        public static void LeaveNone(Object target, string field) { Placeholders.s_none.Add((target, field)); }

        /// <summary>The active scene (an empty untitled one until a scene is loaded).</summary>
        internal static SceneData ActiveSceneData
        {
            get
            {
                if (s_active == null) { s_active = new SceneData(-1, "", null) { m_loaded = true }; s_loaded.Add(s_active); }
                return s_active;
            }
        }

        /// <summary>Number of loaded scenes.</summary>
        public static int sceneCount { get { return s_loaded.Count; } }
        /// <summary>The loaded scene at this index.</summary>
        public static Scene GetSceneAt(int index) { return new Scene(s_loaded[index]); }
        /// <summary>The active scene.</summary>
        public static Scene GetActiveScene() { return new Scene(ActiveSceneData); }

        /// <summary>Loads a scene by name or path on the next frame.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { Queue(Find(sceneName), mode, true); }
        /// <summary>Loads a scene by build index on the next frame.</summary>
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { Queue(Find(sceneBuildIndex), mode, true); }
        /// <summary>Loads a scene by name or path in the background.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { return Queue(Find(sceneName), mode, false); }
        /// <summary>Loads a scene by build index in the background.</summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { return Queue(Find(sceneBuildIndex), mode, false); }

        /// <summary>Unloads a loaded scene by name or path now (not the last loaded one).</summary>
        public static bool UnloadScene(string sceneName)
        {
            SceneData sd = s_loaded.Find(s => s.Matches(sceneName) || s.m_name == sceneName);
            if (sd == null) { Debug.LogError("Scene '" + sceneName + "' is not loaded."); return false; }
            if (s_loaded.Count == 1) { Debug.LogError("Unloading the last loaded scene " + sd.m_path + ", is not supported."); return false; }
            Unload(sd);
            return true;
        }
        /// <summary>Unloads a loaded scene in the background.</summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded || s_loaded.Count <= 1 || !s_loaded.Contains(scene.m_data)) return null;
            Pending p = new Pending { m_op = new AsyncOperation(), m_unload = scene.m_data };
            s_pending.Add(p);
            return p.m_op;
        }
        /// <summary>Unloads a loaded scene by name or path in the background.</summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(new Scene(s_loaded.Find(s => s.Matches(sceneName) || s.m_name == sceneName))); }

        static SceneData Find(string name)
        {
            SceneData sd = s_registered.Find(s => s.Matches(name));
            if (sd == null) Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            return sd;
        }
        static SceneData Find(int index)
        {
            SceneData sd = s_registered.Find(s => s.m_buildIndex == index);
            if (sd == null) Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings.");
            return sd;
        }

        static AsyncOperation Queue(SceneData entry, LoadSceneMode mode, bool sync)
        {
            if (entry == null) return null;
            Pending p = new Pending { m_op = new AsyncOperation(), m_entry = entry, m_mode = mode, m_sync = sync };
            s_pending.Add(p);
            return p.m_op;
        }

        /// <summary>Runs the pending loads: at the start of a frame those of LoadScene; at its end the first background operation moves on (a load waits at 0.9 while allowSceneActivation is false).</summary>
        internal static void ProcessLoads(bool endOfFrame)
        {
            if (!endOfFrame)
            {
                foreach (Pending p in s_pending.FindAll(x => x.m_sync)) { s_pending.Remove(p); Load(p.m_entry, p.m_mode); p.m_op.Finish(); }
                return;
            }
            Pending head = s_pending.Find(x => !x.m_sync);
            if (head == null) return;
            if (head.m_unload != null)
            {
                s_pending.Remove(head);
                if (head.m_unload.m_loaded) Unload(head.m_unload);
                head.m_op.Finish();
                return;
            }
            if (head.m_op.m_progress < 0.9f) head.m_op.m_progress = Math.Min(0.9f, head.m_op.m_progress + 0.3f);
            else if (head.m_op.allowSceneActivation)
            {
                s_pending.Remove(head);
                Load(head.m_entry, head.m_mode);
                head.m_op.Finish();
            }
        }

        static void Load(SceneData entry, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData s in s_loaded.ToArray()) Unload(s);
                s_active = null;
            }
            SceneData sd = new SceneData(entry.m_buildIndex, entry.m_path, entry.m_build) { m_loaded = true };
            s_loaded.Add(sd);
            if (s_active == null) s_active = sd;
            SceneData outer = BuildingScene;
            BuildingScene = sd;
            List<Component> created = EngineLoop.BeginDeferred();
            try { sd.m_build?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            Placeholders.FillScene(created);
            BuildingScene = outer;
            EngineLoop.EndDeferred(created);
        }

        static void Unload(SceneData sd)
        {
            foreach (GameObject go in new Scene(sd).GetRootGameObjects()) EngineLoop.DestroyNow(go);
            sd.m_loaded = false;
            s_loaded.Remove(sd);
            if (s_active == sd) s_active = s_loaded.Count > 0 ? s_loaded[0] : null;
        }

        internal static void Clear() { s_loaded.Clear(); s_pending.Clear(); s_active = null; BuildingScene = null; }
    }
}
