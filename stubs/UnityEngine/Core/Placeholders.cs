// Stand-in for Unity's engine: the blank placeholders that stand in for scene data and assets (DESIGN.md, "Scene data is not written").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>Gives the unset serialized fields of a loaded scene what Unity's loader would, and makes blank objects and assets.</summary>
    internal static class Placeholders
    {
        /// <summary>How deep blank children may make further blank children for their own fields.</summary>
        const int MaxDepth = 2;

        /// <summary>Reference fields that the scene data leaves None (null), as (object, field name): the rules leave them unset.</summary>
        internal static readonly HashSet<(object, string)> s_none = new HashSet<(object, string)>();

        /// <summary>Fills the serialized fields of the components (and of those the filling adds).</summary>
        internal static void FillScene(List<Component> components)
        {
            for (int i = 0; i < components.Count; i++)
            {
                Component c = components[i];
                if (c.m_destroyed || c.m_gameObject == null || c.GetType().Assembly == typeof(Object).Assembly) continue;
                Fill(c, c.GetType(), c.m_gameObject, c.m_gameObject.m_placeholderDepth, 0);
            }
        }

        static void Fill(object target, Type type, GameObject owner, int depth, int nesting)
        {
            foreach (FieldInfo f in SerializedFields.Of(type))
            {
                if (s_none.Contains((target, f.Name))) continue;
                object v = f.GetValue(target);
                object nv = FillValue(v, f.FieldType, f.Name, owner, depth, nesting);
                if (!ReferenceEquals(nv, v) || f.FieldType.IsValueType) f.SetValue(target, nv);
            }
        }

        static object FillValue(object v, Type t, string name, GameObject owner, int depth, int nesting)
        {
            if (t == typeof(string)) return v ?? "";
            if (typeof(Object).IsAssignableFrom(t)) return ReferenceEquals(v, null) ? Resolve(t, name, owner, depth) : v;
            if (t.IsArray)
            {
                Array a = (Array)v ?? Array.CreateInstance(t.GetElementType(), 0);
                if (SerializedFields.IsSerializableData(t.GetElementType()) && nesting < 7)
                    for (int i = 0; i < a.Length; i++) a.SetValue(FillData(a.GetValue(i), t.GetElementType(), owner, depth, nesting + 1), i);
                return a;
            }
            if (SerializedFields.IsList(t))
            {
                IList l = (IList)v ?? (IList)Activator.CreateInstance(t);
                Type e = t.GetGenericArguments()[0];
                if (SerializedFields.IsSerializableData(e) && nesting < 7)
                    for (int i = 0; i < l.Count; i++) l[i] = FillData(l[i], e, owner, depth, nesting + 1);
                return l;
            }
            if (SerializedFields.IsSerializableData(t)) return nesting < 7 ? FillData(v, t, owner, depth, nesting + 1) : v;
            if (t.Name == "AnimationCurve" && SerializedFields.IsEngineValue(t))
            {
                PropertyInfo length = t.GetProperty("length");
                if (v == null || (length != null && (int)length.GetValue(v) == 0))
                    return t.GetMethod("Linear", BindingFlags.Public | BindingFlags.Static)?.Invoke(null, new object[] { 0f, 0f, 1f, 1f }) ?? v;
                return v;
            }
            if (v == null && SerializedFields.IsEngineValue(t) && !t.IsAbstract) return Create(t);
            return v;
        }

        static object FillData(object v, Type t, GameObject owner, int depth, int nesting)
        {
            if (v == null) v = Create(t);
            if (v != null) Fill(v, t, owner, depth, nesting);
            return v;
        }

        /// <summary>A new instance, by a parameterless constructor (any access) when there is one.</summary>
        internal static object Create(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { }
            foreach (ConstructorInfo ci in t.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                try { return ci.Invoke(Array.ConvertAll(ci.GetParameters(), p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null)); }
                catch (Exception) { }
            }
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>What an unset reference field gets: the one object of the type in the loaded scenes (blank placeholders made for other fields do not count), else a blank child carrying it; an asset gets a blank instance.</summary>
        static Object Resolve(Type t, string name, GameObject owner, int depth)
        {
            if (t == typeof(Object) || t.IsInterface) return null;
            if (t == typeof(GameObject)) return depth < MaxDepth ? BlankChild(owner, name, depth + 1) : null;
            if (typeof(Component).IsAssignableFrom(t))
            {
                List<Object> found = EngineLoop.FindObjects(t, true).FindAll(o => o is Component c && !c.m_gameObject.InAsset && !c.m_gameObject.m_placeholder);
                if (found.Count == 1 && !owner.InAsset) return found[0]; // a prefab never points into a scene
                if (t.IsAbstract || depth >= MaxDepth) return null;
                GameObject child = BlankChild(owner, name, depth + 1);
                return t == typeof(Transform) ? child.transform : child.AddComponent(t);
            }
            return t.IsAbstract ? null : BlankAsset(t, name);
        }

        /// <summary>A blank placeholder asset of the type.</summary>
        internal static Object BlankAsset(Type t, string name)
        {
            Object o = (Object)Create(t);
            o.m_name = name;
            o.m_placeholder = true;
            return o;
        }

        /// <summary>A new blank placeholder child object of this name.</summary>
        internal static GameObject BlankChild(GameObject parent, string name, int depth = -1)
        {
            GameObject go = new GameObject(name) { m_placeholder = true };
            go.transform.SetParent(parent.transform, false);
            go.m_placeholderDepth = depth < 0 ? parent.m_placeholderDepth + 1 : depth;
            return go;
        }

        /// <summary>Adds a component to a blank placeholder (GetComponent on it), its fields filled before its Awake.</summary>
        internal static Component AddTo(GameObject go, Type type)
        {
            List<Component> list = EngineLoop.BeginDeferred();
            Component c = go.AddComponent(type);
            FillScene(list);
            EngineLoop.EndDeferred(list);
            return c;
        }
    }
}
