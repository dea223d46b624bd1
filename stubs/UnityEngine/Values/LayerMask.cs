// Stand-in for Unity's engine: UnityEngine.LayerMask, layer names and bit masks.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        // Unity's built-in layers, and the game's "Target" layer (ControlTarget.m_targetLayer).
        private static readonly Dictionary<string, int> s_layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }, { "Target", 8 },
        };

        /// <summary>Stand-in host hook (not Unity's): names a project layer, as the project's tag manager would.</summary>
        public static void DefineLayer(string name, int layer) { s_layers[name] = layer; }

        /// <summary>The layer index of the name, -1 when there is no such layer.</summary>
        public static int NameToLayer(string name) { int l; return name != null && s_layers.TryGetValue(name, out l) ? l : -1; }

        /// <summary>The mask with the bits of the named layers.</summary>
        public static int GetMask(params string[] names)
        {
            int mask = 0;
            foreach (string n in names) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }
}
