// Stand-in for Unity's engine (UnityEngine.GameObject): an object of the scene carrying a Transform and components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Options for SendMessage, BroadcastMessage and SendMessageUpwards.</summary>
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    /// <summary>An object of a scene: a Transform, components, a name, a tag, a layer and an active flag.</summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        /// <summary>The scene of a root object (children use their root's).</summary>
        internal UnityEngine.SceneManagement.SceneData m_scene;
        /// <summary>An asset (a prefab from Resources): never awoken nor updated, not found by Find.</summary>
        internal bool m_asset;
        /// <summary>How many blank placeholder parents made this blank placeholder (limits the filling).</summary>
        internal int m_placeholderDepth;
        string m_tag = "Untagged";

        /// <summary>Creates an active game object named "New Game Object".</summary>
        public GameObject() : this("New Game Object") { }
        /// <summary>Creates an active game object with a name.</summary>
        public GameObject(string name)
        {
            m_name = name ?? "";
            m_scene = EngineLoop.SceneForNewObject();
            m_transform = new Transform();
            Attach(m_transform);
            EngineLoop.Register(this);
            EngineLoop.Register(m_transform);
        }

        internal void Attach(Component c) { c.m_gameObject = this; m_components.Add(c); }

        /// <summary>The Transform of this object.</summary>
        public Transform transform { get { return m_transform; } }
        /// <summary>This object itself (as Component.gameObject does).</summary>
        public GameObject gameObject { get { return this; } }
        /// <summary>The layer (0..31).</summary>
        public int layer { get; set; }
        /// <summary>The tag.</summary>
        public string tag { get { return m_tag; } set { m_tag = value ?? "Untagged"; } }
        /// <summary>Is the tag this one?</summary>
        public bool CompareTag(string tag) { return m_tag == tag; }

        /// <summary>The object's own active flag.</summary>
        public bool activeSelf { get { return m_activeSelf; } }
        /// <summary>Active itself and all its parents (and not an asset).</summary>
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.m_parent)
                    if (!t.m_gameObject.m_activeSelf || t.m_gameObject.m_asset) return false;
                return true;
            }
        }
        /// <summary>Is this object or a parent an asset?</summary>
        internal bool InAsset { get { for (Transform t = m_transform; t != null; t = t.m_parent) if (t.m_gameObject.m_asset) return true; return false; } }
        /// <summary>Old name of activeSelf / SetActive.</summary>
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        /// <summary>Activates or deactivates the object (OnEnable/OnDisable of its hierarchy).</summary>
        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            m_activeSelf = value;
            EngineLoop.Refresh(this);
        }

        /// <summary>Adds a component of the type (Awake and OnEnable run now if the object is active).</summary>
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return null;
            Component c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            EngineLoop.Register(c);
            EngineLoop.Refresh(c);
            return c;
        }
        /// <summary>Adds a component of type T.</summary>
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>The first component of the type, or null (a blank placeholder adds one).</summary>
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components) if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
            if (m_placeholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract) return Placeholders.AddTo(this, type);
            return null;
        }
        /// <summary>The first component of type T, or null.</summary>
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        /// <summary>All components of type T.</summary>
        public T[] GetComponents<T>() { return m_components.FindAll(c => c is T && !c.m_destroyed).ConvertAll(c => (T)(object)c).ToArray(); }
        /// <summary>The first component of the type on this object or its descendants (active ones unless includeInactive).</summary>
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            List<Component> list = new List<Component>();
            Collect(type, includeInactive, list, true);
            return list.Count > 0 ? list[0] : null;
        }
        /// <summary>Generic GetComponentInChildren.</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        /// <summary>All components of the type on this object and its descendants.</summary>
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> list = new List<Component>();
            Collect(type, includeInactive, list, false);
            return list.ToArray();
        }
        /// <summary>Generic GetComponentsInChildren.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c); }
        /// <summary>Fills the list with the components of type T on this object and its descendants.</summary>
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); result.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        /// <summary>The first component of the type on this object or its ancestors.</summary>
        public Component GetComponentInParent(Type type)
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                if (!t.m_gameObject.activeInHierarchy) continue;
                foreach (Component c in t.m_gameObject.m_components) if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
            }
            return null;
        }
        /// <summary>Generic GetComponentInParent.</summary>
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        /// <summary>All components of the type on this object and its ancestors.</summary>
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            for (Transform t = m_transform; t != null; t = t.m_parent)
                if (includeInactive || t.m_gameObject.activeInHierarchy)
                    foreach (Component c in t.m_gameObject.m_components) if (c is T tc && !c.m_destroyed) list.Add(tc);
            return list.ToArray();
        }

        void Collect(Type type, bool includeInactive, List<Component> list, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in m_components)
                if (type.IsInstanceOfType(c) && !c.m_destroyed) { list.Add(c); if (firstOnly) return; }
            foreach (Transform child in m_transform.m_children)
            {
                child.m_gameObject.Collect(type, includeInactive, list, firstOnly);
                if (firstOnly && list.Count > 0) return;
            }
        }

        /// <summary>Calls the method named methodName on every script of this object.</summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!EngineLoop.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        /// <summary>SendMessage without an argument.</summary>
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        /// <summary>Calls the method on every script of this object and of its active descendants.</summary>
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            foreach (GameObject go in m_transform.Descendants(true)) if (go.activeInHierarchy) any |= EngineLoop.Send(go, methodName, parameter);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
        /// <summary>BroadcastMessage without an argument.</summary>
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        /// <summary>Calls the method on every script of this object and of its ancestors.</summary>
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            for (Transform t = m_transform; t != null; t = t.m_parent) any |= EngineLoop.Send(t.m_gameObject, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
        }

        /// <summary>The active object with this name, or at this path ("/Root/Child" or "Root/Child").</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool absolute = name[0] == '/';
            string path = absolute ? name.Substring(1) : name;
            int slash = path.IndexOf('/');
            foreach (GameObject go in EngineLoop.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (slash < 0) { if (go.m_name == path && (!absolute || go.transform.m_parent == null)) return go; continue; }
                if (absolute && go.transform.m_parent != null) continue;
                if (go.m_name != path.Substring(0, slash)) continue;
                Transform t = go.transform.FindPath(path.Substring(slash + 1), false);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
    }
}
