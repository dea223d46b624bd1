// Stand-in for Unity's engine (UnityEngine.JsonUtility): JSON with Unity's serialization rules, over System.Text.Json.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>Reads and writes the public and [SerializeField] instance fields as JSON: nested [Serializable] classes, arrays and List&lt;T&gt;, enums as ints; no properties, no dictionaries.</summary>
    public static class JsonUtility
    {
        /// <summary>The object's serialized fields as JSON (pretty: indented).</summary>
        public static string ToJson(object obj, bool prettyPrint = false)
        {
            if (obj == null) return "";
            using (MemoryStream ms = new MemoryStream())
            {
                using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                    WriteObject(w, obj, obj.GetType(), 0);
                return System.Text.Encoding.UTF8.GetString(ms.ToArray());
            }
        }
        /// <summary>The object of type T described by the JSON (fields it lacks keep their defaults).</summary>
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        /// <summary>The object of the type described by the JSON.</summary>
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // Any type gets an instance here, MonoBehaviour and ScriptableObject types included,
            // while Unity's FromJson throws an ArgumentException for types derived from those and
            // requires FromJsonOverwrite for them.
            object obj = Placeholders.Create(type);
            FromJsonOverwrite(json, obj);
            return obj;
        }
        /// <summary>Sets the object's fields that the JSON names.</summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            try
            {
                // When the JSON's root is not an object, such as an array or a bare number, this
                // stub silently leaves the target unchanged, whereas Unity throws an
                // ArgumentException saying the JSON must represent an object type.
                using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
                    if (doc.RootElement.ValueKind == JsonValueKind.Object) ReadInto(doc.RootElement, objectToOverwrite, objectToOverwrite.GetType());
            }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        static bool IsData(Type t) { return SerializedFields.IsSerializableData(t) || SerializedFields.IsEngineValue(t); }

        static void WriteObject(Utf8JsonWriter w, object obj, Type type, int depth)
        {
            w.WriteStartObject();
            foreach (FieldInfo f in SerializedFields.Of(type))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType, depth);
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t == typeof(float) || t == typeof(double))
            {
                double d = Convert.ToDouble(v);
                if (double.IsFinite(d)) { if (v is float f) w.WriteNumberValue(f); else w.WriteNumberValue(d); }
                else w.WriteStringValue(d.ToString(CultureInfo.InvariantCulture));
            }
            else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
            else if (t.IsPrimitive || t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
            else if (typeof(Object).IsAssignableFrom(t)) { w.WriteStartObject(); w.WriteNumber("instanceID", v is Object o && o ? o.GetInstanceID() : 0); w.WriteEndObject(); }
            else if (t.IsArray || SerializedFields.IsList(t))
            {
                Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                w.WriteStartArray();
                if (v != null) foreach (object x in (IEnumerable)v) WriteValue(w, x, e, depth);
                w.WriteEndArray();
            }
            else if (IsData(t) && depth < 10) WriteObject(w, v ?? Placeholders.Create(t), t, depth + 1);
            else w.WriteNullValue();
        }

        static void ReadInto(JsonElement e, object target, Type type)
        {
            foreach (FieldInfo f in SerializedFields.Of(type))
                if (e.TryGetProperty(f.Name, out JsonElement v))
                    f.SetValue(target, ReadValue(v, f.FieldType, f.GetValue(target)));
        }

        static object ReadValue(JsonElement v, Type t, object existing)
        {
            switch (v.ValueKind)
            {
                case JsonValueKind.String:
                    if (t == typeof(string)) return v.GetString();
                    if (t == typeof(float) || t == typeof(double))
                        return double.TryParse(v.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? Convert.ChangeType(d, t) : existing;
                    if (t.IsEnum && Enum.TryParse(t, v.GetString(), out object en)) return en;
                    return existing;
                case JsonValueKind.Number:
                    if (t == typeof(string)) return v.GetRawText();
                    if (t == typeof(float) || t == typeof(double) || t == typeof(decimal)) return Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
                    long n = v.TryGetInt64(out long l) ? l : (long)v.GetDouble();
                    if (t.IsEnum) return Enum.ToObject(t, n);
                    if (t == typeof(bool)) return n != 0;
                    if (t == typeof(ulong)) return v.TryGetUInt64(out ulong u) ? u : (ulong)n;
                    return t.IsPrimitive ? Convert.ChangeType(n, t, CultureInfo.InvariantCulture) : existing;
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return t == typeof(bool) ? v.GetBoolean() : existing;
                case JsonValueKind.Array:
                    if (!t.IsArray && !SerializedFields.IsList(t)) return existing;
                    Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                    IList list = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(et));
                    foreach (JsonElement x in v.EnumerateArray()) list.Add(ReadValue(x, et, et.IsValueType ? Activator.CreateInstance(et) : null));
                    if (!t.IsArray) return list;
                    Array a = Array.CreateInstance(et, list.Count);
                    list.CopyTo(a, 0);
                    return a;
                case JsonValueKind.Object:
                    if (!IsData(t)) return existing;
                    object obj = existing ?? Placeholders.Create(t);
                    ReadInto(v, obj, t);
                    return obj;
                default:
                    return existing;
            }
        }
    }
}
