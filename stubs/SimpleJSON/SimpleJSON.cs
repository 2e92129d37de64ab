// Stand-in for SimpleJSON (namespace SimpleJSON): JSON.Parse and the node tree (JSONNode, JSONArray,
// JSONObject, JSONString, JSONNumber, JSONBool, JSONNull). Parsing is handed on to
// System.Text.Json; ToString() writes the tree back as JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            using (var doc = JsonDocument.Parse(aJSON))
                return JSONNode.From(doc.RootElement);
        }
    }

    /// <summary>
    /// Only the indexers, Value, Count and AsInt are offered in this stub, unlike the library's
    /// JSONNode, which also has AsFloat, AsBool, AsArray, AsObject, Keys, Children, Remove and
    /// more.
    /// </summary>
    public abstract class JSONNode
    {
        /// <summary>A member of an object; a missing key gives a JSONNull (which == null).</summary>
        public virtual JSONNode this[string aKey]
        {
            get { return new JSONNull(); }
            set { }
        }

        public virtual JSONNode this[int aIndex]
        {
            get { return new JSONNull(); }
            set { }
        }

        public virtual string Value
        {
            get { return ""; }
            set { }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual int AsInt
        {
            get
            {
                double d;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0;
            }
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }

        internal abstract void WriteTo(StringBuilder sb);

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append(JsonSerializer.Serialize(s));
        }

        public static implicit operator string(JSONNode d)
        {
            return d == null ? null : d.Value;
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool aNull = a is JSONNull || ReferenceEquals(a, null);
            bool bNull = b is JSONNull || ReferenceEquals(b, null);
            return aNull && bNull;
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        internal static JSONNode From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                {
                    var o = new JSONObject();
                    foreach (var p in e.EnumerateObject()) o[p.Name] = From(p.Value);
                    return o;
                }
                case JsonValueKind.Array:
                {
                    var a = new JSONArray();
                    foreach (var item in e.EnumerateArray()) a.Add(From(item));
                    return a;
                }
                case JsonValueKind.String: return new JSONString(e.GetString());
                case JsonValueKind.Number: return new JSONNumber(e.GetRawText());
                case JsonValueKind.True: return new JSONBool(true);
                case JsonValueKind.False: return new JSONBool(false);
                default: return new JSONNull();
            }
        }
    }

    public class JSONArray : JSONNode, IEnumerable
    {
        readonly List<JSONNode> m_List = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get { return aIndex < 0 || aIndex >= m_List.Count ? new JSONNull() : m_List[aIndex]; }
            set
            {
                if (aIndex < 0 || aIndex >= m_List.Count) m_List.Add(value);
                else m_List[aIndex] = value;
            }
        }

        public override int Count
        {
            get { return m_List.Count; }
        }

        public void Add(JSONNode aItem)
        {
            m_List.Add(aItem);
        }

        /// <summary>Enumerates the elements (as JSONNode objects).</summary>
        public IEnumerator GetEnumerator()
        {
            foreach (var n in m_List) yield return n;
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < m_List.Count; i++)
            {
                if (i > 0) sb.Append(',');
                m_List[i].WriteTo(sb);
            }
            sb.Append(']');
        }
    }

    public class JSONObject : JSONNode
    {
        readonly List<KeyValuePair<string, JSONNode>> m_Dict = new List<KeyValuePair<string, JSONNode>>();

        public override JSONNode this[string aKey]
        {
            get
            {
                foreach (var kv in m_Dict)
                    if (kv.Key == aKey) return kv.Value;
                // A missing key gives a fresh JSONNull in this stub. SimpleJSON instead returns a
                // lazy placeholder, which adds the key to this object when a value is assigned
                // through it. Here, node["a"]["b"] = x on a missing "a" stores nothing.
                return new JSONNull();
            }
            set
            {
                for (int i = 0; i < m_Dict.Count; i++)
                {
                    if (m_Dict[i].Key == aKey)
                    {
                        m_Dict[i] = new KeyValuePair<string, JSONNode>(aKey, value);
                        return;
                    }
                }
                m_Dict.Add(new KeyValuePair<string, JSONNode>(aKey, value));
            }
        }

        public override int Count
        {
            get { return m_Dict.Count; }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < m_Dict.Count; i++)
            {
                if (i > 0) sb.Append(',');
                WriteString(sb, m_Dict[i].Key);
                sb.Append(':');
                m_Dict[i].Value.WriteTo(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONString : JSONNode
    {
        string m_Data;

        public JSONString(string aData)
        {
            m_Data = aData;
        }

        public override string Value
        {
            get { return m_Data; }
            set { m_Data = value; }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            WriteString(sb, m_Data);
        }
    }

    public class JSONNumber : JSONNode
    {
        string m_Data;

        /// <summary>
        /// The constructor is internal in this stub, so only Parse can make numbers, unlike the
        /// library, which has public JSONNumber(double) and JSONNumber(string) constructors. The
        /// library also keeps the value as a double, while this stub keeps the raw text, so Value
        /// returns the digits exactly as they were written.
        /// </summary>
        internal JSONNumber(string raw)
        {
            m_Data = raw;
        }

        public override string Value
        {
            get { return m_Data; }
            set { m_Data = value; }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append(m_Data);
        }
    }

    public class JSONBool : JSONNode
    {
        bool m_Data;

        public JSONBool(bool aData)
        {
            m_Data = aData;
        }

        public override string Value
        {
            get { return m_Data ? "true" : "false"; }
            set { m_Data = value == "true"; }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append(Value);
        }
    }

    public class JSONNull : JSONNode
    {
        public override string Value
        {
            get { return "null"; }
            set { }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append("null");
        }
    }
}
