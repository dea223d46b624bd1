// Stand-in for Unity's engine (UnityEngine.Behaviour): a component that can be enabled or disabled.
namespace UnityEngine
{
    /// <summary>A component with an enabled flag (Update and the other messages run only when enabled).</summary>
    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        /// <summary>Enabled behaviours are updated; changing it calls OnEnable/OnDisable.</summary>
        public bool enabled
        {
            get { return m_enabled; }
            set { if (m_enabled == value) return; m_enabled = value; EngineLoop.Refresh(this); }
        }
        /// <summary>Enabled and its game object active in the hierarchy.</summary>
        public bool isActiveAndEnabled { get { return m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy; } }
    }
}
