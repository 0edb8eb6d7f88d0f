// Stand-in for the App42 SimpleJSON library: a small JSON node tree (own code, written from the game's calls).
// Values are kept as text, as the game expects: a value set from a string reads back through AsInt,
// AsFloat or AsDouble. Reading a missing key gives a placeholder node that compares equal to null,
// reads as 0 or "" and, when written into (obj["a"]["b"] = x), attaches itself to its parent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace App42_SimpleJSON
{
    /// <summary>Base of every node: objects, arrays, plain values and missing-key placeholders.</summary>
    public class JSONNode
    {
        internal JSONNode() { }

        public virtual JSONNode this[string key]
        {
            get { return new JSONMissing(null, null); }
            set { }
        }

        public virtual JSONNode this[int index]
        {
            get { return new JSONMissing(null, null); }
            set { }
        }

        public virtual int Count { get { return 0; } }

        /// <summary>Appends to an array; ignored by nodes that are not arrays.</summary>
        public virtual void Add(JSONNode item) { }

        /// <summary>The text of a plain value; "" for objects, arrays, null and missing nodes.</summary>
        public virtual string Value { get { return ""; } }

        /// <summary>True for a missing-key placeholder and for a JSON null.</summary>
        internal virtual bool IsNullLike { get { return false; } }

        public int AsInt
        {
            get
            {
                int i;
                if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                    return i;
                double d = AsDouble;
                return (d >= int.MinValue && d <= int.MaxValue) ? (int)d : 0;
            }
        }

        public float AsFloat
        {
            get { return (float)AsDouble; }
        }

        public double AsDouble
        {
            get
            {
                double d;
                if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d)
                    || double.TryParse(Value, NumberStyles.Float, CultureInfo.CurrentCulture, out d))
                    return d;
                return 0.0;
            }
        }

        /// <summary>This node as an array; an empty array for a missing or null node, null for other kinds.</summary>
        public JArray AsArray
        {
            get { return this as JArray ?? (IsNullLike ? new JArray() : null); }
        }

        /// <summary>This node as an object; an empty object for a missing or null node, null for other kinds.</summary>
        public JSONClass AsObject
        {
            get { return this as JSONClass ?? (IsNullLike ? new JSONClass() : null); }
        }

        public static implicit operator JSONNode(string s)
        {
            return s == null ? new JSONLeaf(null, JSONLeaf.Kind.Null) : new JSONLeaf(s, JSONLeaf.Kind.String);
        }

        /// <summary>null for a missing or null node, otherwise its Value.</summary>
        public static implicit operator string(JSONNode node)
        {
            return (node is null || node.IsNullLike) ? null : node.Value;
        }

        // A missing or null node equals null; any other pair compares by reference.
        public static bool operator ==(JSONNode a, object b)
        {
            bool aNull = a is null || a.IsNullLike;
            if (b is null) return aNull;
            if (b is JSONNode nb && nb.IsNullLike) return aNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>Compact JSON text for this node.</summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        internal virtual void Write(StringBuilder sb)
        {
            sb.Append("null");
        }

        // Placeholders and C# nulls are stored as JSON null.
        internal static JSONNode Stored(JSONNode node)
        {
            if (node is JSONMissing missing) node = missing.Target;
            return node is null ? new JSONLeaf(null, JSONLeaf.Kind.Null) : node;
        }

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append(JsonSerializer.Serialize(s, Relaxed));
        }

        private static readonly JsonSerializerOptions Relaxed = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    }

    /// <summary>An object node: string keys to nodes, kept in insertion order.</summary>
    public class JSONClass : JSONNode
    {
        private readonly Dictionary<string, JSONNode> items = new Dictionary<string, JSONNode>();

        public JSONClass() { }

        public override JSONNode this[string key]
        {
            get
            {
                JSONNode node;
                return items.TryGetValue(key, out node) ? node : new JSONMissing(this, key);
            }
            set { items[key] = Stored(value); }
        }

        public override int Count { get { return items.Count; } }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            bool first = true;
            foreach (KeyValuePair<string, JSONNode> pair in items)
            {
                if (!first) sb.Append(',');
                first = false;
                WriteString(sb, pair.Key);
                sb.Append(':');
                pair.Value.Write(sb);
            }
            sb.Append('}');
        }
    }

    /// <summary>An object node read from JSON text.</summary>
    public class JObject : JSONClass
    {
        public JObject() { }

        /// <summary>Parses text whose top level is an object; null for empty text, FormatException when invalid.</summary>
        public static JObject Parse(string text)
        {
            JSONNode root = JSON.Parse(text);
            if (root is null) return null;
            JObject result = root as JObject;
            if (result is null) throw new FormatException("JSON text is not an object.");
            return result;
        }
    }

    /// <summary>An array node.</summary>
    public class JArray : JSONNode
    {
        private readonly List<JSONNode> items = new List<JSONNode>();

        public JArray() { }

        /// <summary>Out of range reads give a missing node; setting index -1 (or any index out of range) appends.</summary>
        public override JSONNode this[int index]
        {
            get { return (index >= 0 && index < items.Count) ? items[index] : new JSONMissing(null, null); }
            set
            {
                if (index >= 0 && index < items.Count) items[index] = Stored(value);
                else items.Add(Stored(value));
            }
        }

        public override int Count { get { return items.Count; } }

        public override void Add(JSONNode item)
        {
            items.Add(Stored(item));
        }

        internal override void Write(StringBuilder sb)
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

    /// <summary>A plain value: string, number, true/false or null, held as text.</summary>
    internal sealed class JSONLeaf : JSONNode
    {
        internal enum Kind { String, Number, Bool, Null }

        private readonly string text;
        private readonly Kind kind;

        internal JSONLeaf(string text, Kind kind)
        {
            this.text = text;
            this.kind = kind;
        }

        public override string Value { get { return text ?? ""; } }

        internal override bool IsNullLike { get { return kind == Kind.Null; } }

        internal override void Write(StringBuilder sb)
        {
            if (kind == Kind.String) WriteString(sb, text);
            else if (kind == Kind.Null) sb.Append("null");
            else sb.Append(text);
        }
    }

    /// <summary>
    /// What reading a missing key or index returns. It reads as empty and equals null; writing into it
    /// creates an object (string key) or array (index, Add) and attaches that to the parent under the key.
    /// </summary>
    internal sealed class JSONMissing : JSONNode
    {
        private readonly JSONNode parent;
        private readonly string key;
        internal JSONNode Target;   // the container created by the first write, if any

        internal JSONMissing(JSONNode parent, string key)
        {
            this.parent = parent;
            this.key = key;
        }

        internal override bool IsNullLike { get { return Target is null; } }

        public override int Count { get { return Target is null ? 0 : Target.Count; } }

        private T Materialize<T>() where T : JSONNode, new()
        {
            if (Target is null)
            {
                Target = new T();
                if (!(parent is null)) parent[key] = Target;
            }
            return Target as T;
        }

        public override JSONNode this[string k]
        {
            get { return Target is null ? new JSONMissing(this, k) : Target[k]; }
            set
            {
                JSONNode target = (JSONNode)Materialize<JSONClass>() ?? Target;
                target[k] = value;
            }
        }

        public override JSONNode this[int index]
        {
            get { return Target is null ? new JSONMissing(null, null) : Target[index]; }
            set
            {
                JSONNode target = (JSONNode)Materialize<JArray>() ?? Target;
                target[index] = value;
            }
        }

        public override void Add(JSONNode item)
        {
            JSONNode target = (JSONNode)Materialize<JArray>() ?? Target;
            target.Add(item);
        }

        internal override void Write(StringBuilder sb)
        {
            if (Target is null) sb.Append("null");
            else Target.Write(sb);
        }
    }

    /// <summary>Entry point for reading JSON text into nodes.</summary>
    public static class JSON
    {
        private static readonly JsonDocumentOptions options = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip,
            MaxDepth = 512
        };

        /// <summary>Parses JSON text; objects come back as JObject (a JSONClass). Null for empty text, FormatException when invalid.</summary>
        public static JSONNode Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(text, options))
                {
                    return Convert(doc.RootElement);
                }
            }
            catch (JsonException e)
            {
                throw new FormatException("Invalid JSON: " + e.Message, e);
            }
        }

        private static JSONNode Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JObject();
                    foreach (JsonProperty p in e.EnumerateObject()) obj[p.Name] = Convert(p.Value);
                    return obj;
                case JsonValueKind.Array:
                    var arr = new JArray();
                    foreach (JsonElement item in e.EnumerateArray()) arr.Add(Convert(item));
                    return arr;
                case JsonValueKind.String:
                    return new JSONLeaf(e.GetString(), JSONLeaf.Kind.String);
                case JsonValueKind.Number:
                    return new JSONLeaf(e.GetRawText(), JSONLeaf.Kind.Number);
                case JsonValueKind.True:
                    return new JSONLeaf("true", JSONLeaf.Kind.Bool);
                case JsonValueKind.False:
                    return new JSONLeaf("false", JSONLeaf.Kind.Bool);
                default:
                    return new JSONLeaf(null, JSONLeaf.Kind.Null);
            }
        }
    }
}
