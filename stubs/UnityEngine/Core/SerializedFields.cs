// Stand-in for Unity's engine: which fields Unity's serializer would store (used by the scene placeholders, Instantiate and JsonUtility).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Reflection helpers about Unity's serialization rules.</summary>
    internal static class SerializedFields
    {
        static readonly Dictionary<Type, FieldInfo[]> s_serialized = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, FieldInfo[]> s_all = new Dictionary<Type, FieldInfo[]>();

        static bool IsEngineBase(Type t) { return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(object) || t == typeof(ValueType); }

        /// <summary>Every instance field of the type and its bases (base first), those of the engine's own base classes left out.</summary>
        internal static FieldInfo[] All(Type type)
        {
            if (s_all.TryGetValue(type, out FieldInfo[] r)) return r;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            return s_all[type] = list.ToArray();
        }

        /// <summary>The fields Unity serializes: public or [SerializeField], not static, not readonly, not [NonSerialized].</summary>
        internal static FieldInfo[] Of(Type type)
        {
            if (s_serialized.TryGetValue(type, out FieldInfo[] r)) return r;
            return s_serialized[type] = Array.FindAll(All(type), f => (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsLiteral && IsSerializableType(f.FieldType));
        }

        /// <summary>A class or struct of the game (or a library) marked [Serializable] whose fields Unity stores.</summary>
        internal static bool IsSerializableData(Type t)
        {
            return !t.IsPrimitive && !t.IsEnum && !t.IsArray && t != typeof(string) && !typeof(Delegate).IsAssignableFrom(t)
                && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
                && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System") && !t.IsGenericTypeDefinition && !t.IsAbstract;
        }

        /// <summary>A value of the engine's own that Unity serializes (Vector3, Color, AnimationCurve...).</summary>
        internal static bool IsEngineValue(Type t)
        {
            return t.Assembly == typeof(Object).Assembly && !typeof(Object).IsAssignableFrom(t) && !t.IsEnum && !typeof(Delegate).IsAssignableFrom(t)
                && (t.IsValueType || t.Name == "AnimationCurve" || t.IsDefined(typeof(SerializableAttribute), false));
        }

        internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        /// <summary>Can Unity serialize a field of this type?</summary>
        internal static bool IsSerializableType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (IsList(t)) return IsSerializableType(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsSerializableData(t) || IsEngineValue(t);
        }
    }
}
