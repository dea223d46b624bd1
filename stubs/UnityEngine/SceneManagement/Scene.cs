// Stand-in for Unity's engine (UnityEngine.SceneManagement.Scene): a handle to a loaded scene.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    /// <summary>A handle to a scene the stand-in has loaded (or is loading).</summary>
    public struct Scene
    {
        internal readonly SceneData m_data;
        internal Scene(SceneData data) { m_data = data; }

        /// <summary>The scene's name (its path's last part without extension).</summary>
        public string name { get { return m_data?.m_name ?? ""; } }
        /// <summary>The path the start registered the scene with.</summary>
        public string path { get { return m_data?.m_path ?? ""; } }
        /// <summary>The build index the start registered the scene with (-1 for none).</summary>
        public int buildIndex { get { return m_data?.m_buildIndex ?? -1; } }
        /// <summary>Is the scene loaded?</summary>
        public bool isLoaded { get { return m_data != null && m_data.m_loaded; } }
        /// <summary>The scene's root game objects, in creation order.</summary>
        public GameObject[] GetRootGameObjects()
        {
            SceneData d = m_data;
            return EngineLoop.LiveObjects().FindAll(g => g.transform.m_parent == null && g.m_scene == d).ToArray();
        }
        /// <summary>Same scene?</summary>
        public static bool operator ==(Scene a, Scene b) { return a.m_data == b.m_data; }
        /// <summary>Different scenes?</summary>
        public static bool operator !=(Scene a, Scene b) { return a.m_data != b.m_data; }
        /// <summary>Same scene?</summary>
        public override bool Equals(object other) { return other is Scene s && s.m_data == m_data; }
        /// <summary>Hash of the scene.</summary>
        public override int GetHashCode() { return m_data == null ? 0 : m_data.GetHashCode(); }
    }

    /// <summary>A scene as the start registered it, and its loaded state.</summary>
    internal sealed class SceneData
    {
        internal int m_buildIndex;
        internal string m_path, m_name;
        internal System.Action m_build;
        internal bool m_loaded;

        internal SceneData(int buildIndex, string path, System.Action build)
        {
            m_buildIndex = buildIndex; m_path = path ?? ""; m_build = build;
            string n = m_path.Replace('\\', '/');
            n = n.Substring(n.LastIndexOf('/') + 1);
            m_name = n.EndsWith(".unity") ? n.Substring(0, n.Length - 6) : n;
        }

        /// <summary>Does a name or path given to LoadScene name this scene ("Base", "Scenes/Base", "Assets/Scenes/Base.unity")?</summary>
        internal bool Matches(string query)
        {
            string Norm(string s)
            {
                s = s.Replace('\\', '/');
                if (s.StartsWith("Assets/")) s = s.Substring(7);
                return s.EndsWith(".unity") ? s.Substring(0, s.Length - 6) : s;
            }
            string p = Norm(m_path), q = Norm(query ?? "");
            return q.Length > 0 && (p == q || p.EndsWith("/" + q));
        }
    }
}
