// Stand-in for MiniJSON: JSON text to Dictionary<string, object>, List<object>, string, long, double, bool or null.
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        /// <summary>Parses the JSON text; null when the text is null or not valid JSON.</summary>
        public static object Deserialize(string json)
        {
            if (json == null) { return null; }
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json)) { return ToObject(doc.RootElement); }
            }
            catch (JsonException) { return null; }
        }

        /// <summary>Converts one JSON element to MiniJSON's object model.</summary>
        private static object ToObject(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) { dict[p.Name] = ToObject(p.Value); }
                    return dict;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray()) { list.Add(ToObject(item)); }
                    return list;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out long l) ? l : (object)e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
