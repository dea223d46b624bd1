// Stand-in for Unity's engine: UnityEngine.Material, shader properties kept in dictionaries (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps shader properties in name-keyed dictionaries, with no shader or drawing behind them;
    /// an unset colour reads as white, and the copy constructor fills new dictionaries from the
    /// source, so setting a property on the copy leaves the source unchanged.
    /// </summary>
    public class Material : Object
    {
        private readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();
        private readonly Dictionary<string, Vector2> m_scales = new Dictionary<string, Vector2>();

        /// <summary>An empty material.</summary>
        public Material() { }
        /// <summary>A copy of another material's properties (as Renderer.material makes).</summary>
        public Material(Material source)
        {
            name = source.name;
            renderQueue = source.renderQueue;
            foreach (var kv in source.m_colors) m_colors[kv.Key] = kv.Value;
            foreach (var kv in source.m_floats) m_floats[kv.Key] = kv.Value;
            foreach (var kv in source.m_textures) m_textures[kv.Key] = kv.Value;
            foreach (var kv in source.m_offsets) m_offsets[kv.Key] = kv.Value;
            foreach (var kv in source.m_scales) m_scales[kv.Key] = kv.Value;
        }

        /// <summary>Render queue of the material.</summary>
        public int renderQueue { get; set; } = 2000;

        /// <summary>The "_Color" property (white when unset).</summary>
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        /// <summary>The "_MainTex" texture.</summary>
        public Texture mainTexture { get { Texture t; return m_textures.TryGetValue("_MainTex", out t) ? t : null; } set { m_textures["_MainTex"] = value; } }
        /// <summary>The "_MainTex" offset.</summary>
        public Vector2 mainTextureOffset { get { Vector2 v; return m_offsets.TryGetValue("_MainTex", out v) ? v : Vector2.zero; } set { m_offsets["_MainTex"] = value; } }

        public void SetColor(string name, Color value) { m_colors[name] = value; }
        /// <summary>The colour property, white when unset.</summary>
        public Color GetColor(string name) { Color c; return m_colors.TryGetValue(name, out c) ? c : Color.white; }
        public void SetFloat(string name, float value) { m_floats[name] = value; }
        public void SetTextureOffset(string name, Vector2 value) { m_offsets[name] = value; }
        public void SetTextureScale(string name, Vector2 value) { m_scales[name] = value; }
    }
}
