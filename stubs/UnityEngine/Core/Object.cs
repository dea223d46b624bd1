// Stand-in for Unity's engine (UnityEngine.Object): base of every engine object; a destroyed object compares equal to null.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base class of every object the engine knows (game objects, components, assets).</summary>
    public class Object
    {
        static int s_nextId;
        readonly int m_instanceId = ++s_nextId;
        internal string m_name = "";
        internal bool m_destroyed;
        /// <summary>Set on blank stand-ins for scene data and assets (see DESIGN.md, "Scene data is not written").</summary>
        internal bool m_placeholder;

        /// <summary>The object's name (a component shares its game object's name).</summary>
        public string name { get { return GetName(); } set { SetName(value); } }
        internal virtual string GetName() { return m_name; }
        internal virtual void SetName(string value) { m_name = value ?? ""; }

        /// <summary>The unique id of this object.</summary>
        public int GetInstanceID() { return m_instanceId; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }

        /// <summary>True when both are null or destroyed, or both are the same live object.</summary>
        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            return xn || yn ? xn && yn : ReferenceEquals(x, y);
        }
        /// <summary>Negation of ==.</summary>
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        /// <summary>Does the object exist (not null and not destroyed)?</summary>
        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        /// <summary>Compares with the destroyed-is-null rule.</summary>
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && m_destroyed; }
        /// <summary>The instance id.</summary>
        public override int GetHashCode() { return m_instanceId; }
        /// <summary>The name and type, as Unity prints an object.</summary>
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        /// <summary>Clones the object (a game object with its whole hierarchy and its components' fields).</summary>
        public static Object Instantiate(Object original) { return ObjectCloner.Clone(original, null, false, null, null); }
        /// <summary>Clones the object at a world position and rotation.</summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return ObjectCloner.Clone(original, null, false, position, rotation); }
        /// <summary>Clones the object at a world position and rotation under a parent.</summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return ObjectCloner.Clone(original, parent, true, position, rotation); }
        /// <summary>Clones the object under a parent, keeping the original's local values.</summary>
        public static Object Instantiate(Object original, Transform parent) { return ObjectCloner.Clone(original, parent, false, null, null); }
        /// <summary>Clones the object under a parent; instantiateInWorldSpace keeps the original's world values.</summary>
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return ObjectCloner.Clone(original, parent, instantiateInWorldSpace, null, null); }
        /// <summary>Generic clone.</summary>
        public static T Instantiate<T>(T original) where T : Object { return (T)ObjectCloner.Clone(original, null, false, null, null); }
        /// <summary>Generic clone at a world position and rotation.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)ObjectCloner.Clone(original, null, false, position, rotation); }
        /// <summary>Generic clone at a world position and rotation under a parent.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)ObjectCloner.Clone(original, parent, true, position, rotation); }
        /// <summary>Generic clone under a parent.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)ObjectCloner.Clone(original, parent, false, null, null); }
        /// <summary>Generic clone under a parent, optionally keeping world values.</summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)ObjectCloner.Clone(original, parent, worldPositionStays, null, null); }

        /// <summary>Destroys the object at the end of the frame (or after t seconds).</summary>
        public static void Destroy(Object obj, float t = 0f) { EngineLoop.ScheduleDestroy(obj, t); }
        /// <summary>Old name of Destroy.</summary>
        public static void DestroyObject(Object obj, float t = 0f) { EngineLoop.ScheduleDestroy(obj, t); }
        /// <summary>Destroys the object now.</summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) { EngineLoop.DestroyNow(obj); }
        /// <summary>Keeps the object's root alive across single scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.m_scene = UnityEngine.SceneManagement.SceneManager.DontDestroyScene;
        }

        /// <summary>The first active loaded object of the type, or null.</summary>
        public static Object FindObjectOfType(Type type) { Object[] all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
        /// <summary>The first active loaded object of type T, or null.</summary>
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        /// <summary>Every active loaded object of the type.</summary>
        public static Object[] FindObjectsOfType(Type type) { return EngineLoop.FindObjects(type, false).ToArray(); }
        /// <summary>Every active loaded object of type T.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object { return EngineLoop.FindObjects(typeof(T), false).ConvertAll(o => (T)o).ToArray(); }
    }
}
