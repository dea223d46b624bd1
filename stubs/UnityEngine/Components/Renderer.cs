// Stand-in for Unity's engine: UnityEngine.Renderer, holds its materials (nothing is drawn).
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] m_sharedMaterials = new Material[0];
        private bool m_instanced;

        /// <summary>Whether the renderer would draw.</summary>
        public bool enabled { get; set; } = true;

        /// <summary>The first shared material.</summary>
        public Material sharedMaterial
        {
            get { return m_sharedMaterials.Length > 0 ? m_sharedMaterials[0] : null; }
            set { if (m_sharedMaterials.Length == 0) m_sharedMaterials = new Material[1]; m_sharedMaterials[0] = value; m_instanced = false; }
        }

        /// <summary>The renderer's own copy of its first material, made on first use (a blank one when there is none).</summary>
        public Material material
        {
            get { return materials[0]; }
            set { sharedMaterial = value; m_instanced = true; }
        }

        /// <summary>The renderer's own copies of its materials, made on first use.</summary>
        public Material[] materials
        {
            get
            {
                if (!m_instanced)
                {
                    if (m_sharedMaterials.Length == 0) m_sharedMaterials = new Material[1];
                    for (int i = 0; i < m_sharedMaterials.Length; i++)
                        m_sharedMaterials[i] = m_sharedMaterials[i] != null ? new Material(m_sharedMaterials[i]) { name = m_sharedMaterials[i].name + " (Instance)" } : new Material();
                    m_instanced = true;
                }
                return (Material[])m_sharedMaterials.Clone();
            }
            set { m_sharedMaterials = value != null ? (Material[])value.Clone() : new Material[0]; m_instanced = true; }
        }
    }
}
