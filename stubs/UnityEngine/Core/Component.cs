// Stand-in for Unity's engine (UnityEngine.Component): a part attached to a GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base class of everything attached to a GameObject.</summary>
    public class Component : Object
    {
        internal GameObject m_gameObject;
        /// <summary>Awake has run (or, for a component that has no Awake, the component was first activated).</summary>
        internal bool m_awoken;
        /// <summary>Start has run.</summary>
        internal bool m_started;
        /// <summary>OnEnable ran and OnDisable has not run since.</summary>
        internal bool m_enabledState;

        internal override string GetName() { return m_gameObject != null ? m_gameObject.m_name : m_name; }
        internal override void SetName(string value) { if (m_gameObject != null) m_gameObject.name = value; else m_name = value ?? ""; }

        /// <summary>The game object this component is attached to.</summary>
        public GameObject gameObject { get { return m_gameObject; } }
        /// <summary>The Transform of the game object.</summary>
        public Transform transform { get { return m_gameObject?.m_transform; } }
        /// <summary>The tag of the game object.</summary>
        public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
        /// <summary>Is the game object's tag this one?</summary>
        public bool CompareTag(string tag) { return m_gameObject.CompareTag(tag); }

        /// <summary>The first component of the type on the game object.</summary>
        public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
        /// <summary>The first component of type T on the game object.</summary>
        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        /// <summary>All components of type T on the game object.</summary>
        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
        /// <summary>The first component of the type on the object or its descendants.</summary>
        public Component GetComponentInChildren(Type t, bool includeInactive = false) { return m_gameObject.GetComponentInChildren(t, includeInactive); }
        /// <summary>Generic GetComponentInChildren.</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
        /// <summary>All components of the type on the object and its descendants.</summary>
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) { return m_gameObject.GetComponentsInChildren(t, includeInactive); }
        /// <summary>Generic GetComponentsInChildren.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
        /// <summary>Fills the list with the components of type T on the object and its descendants.</summary>
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { m_gameObject.GetComponentsInChildren(includeInactive, result); }
        /// <summary>The first component of the type on the object or its ancestors.</summary>
        public Component GetComponentInParent(Type t) { return m_gameObject.GetComponentInParent(t); }
        /// <summary>Generic GetComponentInParent.</summary>
        public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }
        /// <summary>All components of type T on the object and its ancestors.</summary>
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return m_gameObject.GetComponentsInParent<T>(includeInactive); }

        /// <summary>Calls the method on every script of the game object.</summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_gameObject.SendMessage(methodName, value, options); }
        /// <summary>SendMessage without an argument.</summary>
        public void SendMessage(string methodName, SendMessageOptions options) { m_gameObject.SendMessage(methodName, options); }
        /// <summary>Calls the method on the game object and its descendants.</summary>
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_gameObject.BroadcastMessage(methodName, parameter, options); }
        /// <summary>BroadcastMessage without an argument.</summary>
        public void BroadcastMessage(string methodName, SendMessageOptions options) { m_gameObject.BroadcastMessage(methodName, options); }
        /// <summary>Calls the method on the game object and its ancestors.</summary>
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_gameObject.SendMessageUpwards(methodName, value, options); }
    }
}
