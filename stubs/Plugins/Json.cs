// Stand-ins for the SimpleJSON and JSONObject plug-ins: the members the project's code calls,
// parsing with System.Text.Json. A missing field reads as null. See README.md.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text) { return new JSONNode(JsonDocument.Parse(text).RootElement.Clone(), true); }
    }

    public class JSONNode
    {
        readonly JsonElement _e;
        readonly bool _exists;

        internal JSONNode(JsonElement e, bool exists) { _e = e; _exists = exists; }

        static readonly JSONNode Missing = new JSONNode(default(JsonElement), false);

        /// <summary>
        /// Read-only here: the real SimpleJSON node can also be written through its indexers and
        /// Add.
        /// </summary>
        public JSONNode this[string key]
        {
            get
            {
                JsonElement v;
                return _exists && _e.ValueKind == JsonValueKind.Object && _e.TryGetProperty(key, out v) ? new JSONNode(v, true) : Missing;
            }
        }

        public JSONNode this[int index]
        {
            get { return _exists && _e.ValueKind == JsonValueKind.Array && index >= 0 && index < _e.GetArrayLength() ? new JSONNode(_e[index], true) : Missing; }
        }

        public int Count
        {
            get
            {
                if (!_exists) return 0;
                if (_e.ValueKind == JsonValueKind.Array) return _e.GetArrayLength();
                return _e.ValueKind == JsonValueKind.Object ? _e.EnumerateObject().Count() : 0;
            }
        }

        public string Value
        {
            get
            {
                if (!_exists) return "";
                return _e.ValueKind == JsonValueKind.String ? _e.GetString() : _e.ValueKind == JsonValueKind.Null ? "" : _e.GetRawText();
            }
        }

        public int AsInt { get { int i; return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : (int)AsFloat; } }
        public float AsFloat { get { float f; return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f; } }

        public static implicit operator string(JSONNode n) { return ReferenceEquals(n, null) || !n._exists ? null : n.Value; }

        public static bool operator ==(JSONNode a, object b)
        {
            if (b == null) return ReferenceEquals(a, null) || !a._exists;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
        public override bool Equals(object o) { return this == o; }
        public override int GetHashCode() { return _e.GetHashCode(); }
        public override string ToString() { return _exists ? _e.GetRawText() : "null"; }
    }
}

/// <summary>
/// Parse-only here: there is no AddField, and ToString is the default one, giving the type name
/// instead of the JSON text the real plug-in prints.
/// </summary>
public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    public Type type;
    public string str;
    public double n;
    public bool b;
    public List<JSONObject> list = new List<JSONObject>();
    public List<string> keys = new List<string>();

    public JSONObject(string text) : this(JsonDocument.Parse(text).RootElement) { }

    JSONObject(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                type = Type.OBJECT;
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    keys.Add(p.Name);
                    list.Add(new JSONObject(p.Value));
                }
                break;
            case JsonValueKind.Array:
                type = Type.ARRAY;
                foreach (JsonElement item in e.EnumerateArray()) list.Add(new JSONObject(item));
                break;
            case JsonValueKind.String:
                type = Type.STRING;
                str = e.GetString();
                break;
            case JsonValueKind.Number:
                type = Type.NUMBER;
                n = e.GetDouble();
                break;
            case JsonValueKind.True:
            case JsonValueKind.False:
                type = Type.BOOL;
                b = e.ValueKind == JsonValueKind.True;
                break;
            default:
                type = Type.NULL;
                break;
        }
    }

    public float f { get { return (float)n; } }

    public JSONObject GetField(string name)
    {
        int i = keys.IndexOf(name);
        return i < 0 ? null : list[i];
    }

    public bool HasField(string name) { return keys.Contains(name); }
}
