// Stand-in for Unity's engine: Object.Instantiate, a deep copy of a hierarchy and of its components' fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Copies objects as Instantiate does: references inside the copied hierarchy point at the copies, those outside stay.</summary>
    internal static class ObjectCloner
    {
        /// <summary>Returned by CloneValue for a field Unity would not copy: the copy keeps its constructor's value.</summary>
        static readonly object Keep = new object();

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject src = original as GameObject ?? (original as Component)?.m_gameObject;
            if (src == null)
            {
                Object copy = (Object)Placeholders.Create(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, SerializedFields.All(original.GetType()), map);
                copy.m_name = original.m_name + "(Clone)";
                copy.m_placeholder = original.m_placeholder;
                return copy;
            }
            List<Component> created = EngineLoop.BeginDeferred();
            GameObject root = CopyTree(src, null, map);
            root.m_name = src.m_name + "(Clone)";
            foreach (KeyValuePair<object, object> p in new List<KeyValuePair<object, object>>(map))
                if (p.Key is Component c && !(c is Transform)) CopyFields(c, p.Value, SerializedFields.All(c.GetType()), map);
            Transform t = root.transform, st = src.transform;
            if (parent != null) t.SetParent(parent, false);
            if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
            else if (parent == null || worldStays) { t.position = st.position; t.rotation = st.rotation; }
            EngineLoop.EndDeferred(created);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, GameObject parentCopy, Dictionary<object, object> map)
        {
            GameObject dst = new GameObject(src.m_name)
            {
                layer = src.layer, tag = src.tag, m_activeSelf = src.m_activeSelf,
                m_placeholder = src.m_placeholder, m_placeholderDepth = src.m_placeholderDepth
            };
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            if (parentCopy != null)
            {
                dst.transform.m_parent = parentCopy.transform;
                parentCopy.transform.m_children.Add(dst.transform);
                dst.m_scene = null;
            }
            foreach (Component c in src.m_components.ToArray())
            {
                if (c is Transform || c.m_destroyed) continue;
                Component cc = (Component)Placeholders.Create(c.GetType());
                cc.m_placeholder = c.m_placeholder;
                if (c is Behaviour b) ((Behaviour)cc).m_enabled = b.m_enabled;
                dst.Attach(cc);
                EngineLoop.Register(cc);
                map[c] = cc;
            }
            foreach (Transform child in src.transform.m_children.ToArray()) CopyTree(child.m_gameObject, dst, map);
            return dst;
        }

        static void CopyFields(object from, object to, FieldInfo[] fields, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in fields)
            {
                object v = CloneValue(f.GetValue(from), map);
                if (v == Keep && f.DeclaringType.Assembly == typeof(Object).Assembly) v = ShallowCopy(f.GetValue(from));
                if (v != Keep) f.SetValue(to, v);
            }
        }

        /// <summary>The engine's own state: a dictionary is copied, anything else shared.</summary>
        static object ShallowCopy(object v)
        {
            if (!(v is IDictionary d)) return v;
            IDictionary nd = (IDictionary)Activator.CreateInstance(v.GetType());
            foreach (DictionaryEntry e in d) nd[e.Key] = e.Value;
            return nd;
        }

        static object CloneValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (map.TryGetValue(v, out object done)) return done;
            if (v is Array a)
            {
                if (a.Rank != 1) return a.Clone();
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) { object e = CloneValue(a.GetValue(i), map); na.SetValue(e == Keep ? null : e, i); }
                return na;
            }
            if (SerializedFields.IsList(t))
            {
                IList nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (object e in (IList)v) { object c = CloneValue(e, map); nl.Add(c == Keep ? null : c); }
                return nl;
            }
            if (t.IsValueType)
            {
                CopyFields(v, v, SerializedFields.All(t), map);
                return v;
            }
            if (SerializedFields.IsSerializableData(t) || SerializedFields.IsEngineValue(t))
            {
                object copy = Placeholders.Create(t);
                map[v] = copy;
                CopyFields(v, copy, SerializedFields.All(t), map);
                return copy;
            }
            return Keep;
        }
    }
}
