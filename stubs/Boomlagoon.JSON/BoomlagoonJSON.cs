// Stand-in for the Boomlagoon JSON library: JSON objects, arrays and typed values (own code, written from the game's calls).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Boomlagoon.JSON
{
    /// <summary>
    /// This enum and the Type field are internal here, so game code cannot ask a value for its
    /// kind; in Boomlagoon JSON both JSONValueType and JSONValue.Type are public.
    /// </summary>
    internal enum JSONValueType { String, Number, Object, Array, Boolean, Null }

    /// <summary>One JSON value; the accessor for another kind than its own returns null (or 0).</summary>
    public class JSONValue
    {
        internal readonly JSONValueType Type;
        private readonly string str;
        private readonly double number;
        private readonly JSONObject obj;
        private readonly JSONArray array;
        private readonly bool boolean;

        internal JSONValue(JSONValueType type, string str = null, double number = 0, JSONObject obj = null,
            JSONArray array = null, bool boolean = false)
        {
            Type = type;
            this.str = str;
            this.number = number;
            this.obj = obj;
            this.array = array;
            this.boolean = boolean;
        }

        public string Str { get { return str; } }
        public double Number { get { return number; } }
        public JSONObject Obj { get { return obj; } }
        public JSONArray Array { get { return array; } }

        public static implicit operator JSONValue(string s)
        {
            return s == null ? new JSONValue(JSONValueType.Null) : new JSONValue(JSONValueType.String, str: s);
        }

        public static implicit operator JSONValue(JSONObject o)
        {
            return o == null ? new JSONValue(JSONValueType.Null) : new JSONValue(JSONValueType.Object, obj: o);
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        internal void Write(StringBuilder sb)
        {
            switch (Type)
            {
                case JSONValueType.String: WriteString(sb, str); break;
                case JSONValueType.Number:
                    if (double.IsFinite(number)) sb.Append(number.ToString("R", CultureInfo.InvariantCulture));
                    else sb.Append("null");
                    break;
                case JSONValueType.Object: obj.Write(sb); break;
                case JSONValueType.Array: array.Write(sb); break;
                case JSONValueType.Boolean: sb.Append(boolean ? "true" : "false"); break;
                default: sb.Append("null"); break;
            }
        }

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append(JsonSerializer.Serialize(s, Relaxed));
        }

        private static readonly JsonSerializerOptions Relaxed = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        // Builds values from a System.Text.Json tree.
        internal static JSONValue From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var o = new JSONObject();
                    foreach (JsonProperty p in e.EnumerateObject()) o.Add(p.Name, From(p.Value));
                    return o;
                case JsonValueKind.Array:
                    var a = new JSONArray();
                    foreach (JsonElement item in e.EnumerateArray()) a.items.Add(From(item));
                    return new JSONValue(JSONValueType.Array, array: a);
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    double d;
                    if (!e.TryGetDouble(out d))
                        d = double.Parse(e.GetRawText(), NumberStyles.Float, CultureInfo.InvariantCulture);
                    return new JSONValue(JSONValueType.Number, number: d);
                case JsonValueKind.True:
                    return new JSONValue(JSONValueType.Boolean, boolean: true);
                case JsonValueKind.False:
                    return new JSONValue(JSONValueType.Boolean, boolean: false);
                default:
                    return new JSONValue(JSONValueType.Null);
            }
        }
    }

    /// <summary>A JSON object: string keys to values, kept in insertion order.</summary>
    public class JSONObject
    {
        private readonly Dictionary<string, JSONValue> values = new Dictionary<string, JSONValue>();

        public JSONObject() { }

        /// <summary>Parses text whose top level is an object; null when the text is not a valid JSON object.</summary>
        public static JSONObject Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            try
            {
                var options = new JsonDocumentOptions
                {
                    AllowTrailingCommas = true,
                    CommentHandling = JsonCommentHandling.Skip,
                    MaxDepth = 512
                };
                using (JsonDocument doc = JsonDocument.Parse(text, options))
                {
                    if (doc.RootElement.ValueKind != JsonValueKind.Object) return null;
                    return JSONValue.From(doc.RootElement).Obj;
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>The value under key, or null when absent. Setting replaces any existing value.</summary>
        public JSONValue this[string key]
        {
            get
            {
                JSONValue v;
                return values.TryGetValue(key, out v) ? v : null;
            }
            set { values[key] = value ?? new JSONValue(JSONValueType.Null); }
        }

        public bool ContainsKey(string key)
        {
            return values.ContainsKey(key);
        }

        /// <summary>Adds or replaces the value under key.</summary>
        public void Add(string key, JSONValue value)
        {
            this[key] = value;
        }

        /// <summary>The string under key; null when absent or not a string.</summary>
        public string GetString(string key)
        {
            JSONValue v = this[key];
            return v == null ? null : v.Str;
        }

        /// <summary>The object under key; null when absent or not an object.</summary>
        public JSONObject GetObject(string key)
        {
            JSONValue v = this[key];
            return v == null ? null : v.Obj;
        }

        /// <summary>The array under key; null when absent or not an array.</summary>
        public JSONArray GetArray(string key)
        {
            JSONValue v = this[key];
            return v == null ? null : v.Array;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        internal void Write(StringBuilder sb)
        {
            sb.Append('{');
            bool first = true;
            foreach (KeyValuePair<string, JSONValue> pair in values)
            {
                if (!first) sb.Append(',');
                first = false;
                JSONValue.WriteString(sb, pair.Key);
                sb.Append(':');
                pair.Value.Write(sb);
            }
            sb.Append('}');
        }
    }

    /// <summary>A JSON array of values.</summary>
    public class JSONArray
    {
        internal readonly List<JSONValue> items = new List<JSONValue>();

        public JSONArray() { }

        public int Length { get { return items.Count; } }

        /// <summary>The value at index; throws ArgumentOutOfRangeException outside 0..Length-1.</summary>
        public JSONValue this[int index]
        {
            get { return items[index]; }
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        internal void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0) sb.Append(',');
                items[i].Write(sb);
            }
            sb.Append(']');
        }
    }
}
