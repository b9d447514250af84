// Stand-in for SimpleJSON (a small JSON parser/DOM that Unity games drop into their scripts).
// Written from the game's calls: JSON.Parse, JSONNode indexers, Value, AsInt/AsFloat/AsBool/AsArray,
// Count, string conversion, ToString() as JSON. Lenient as the game expects: trailing commas are
// accepted, and indexing a missing key gives a placeholder node that equals null, whose Value is ""
// and whose numbers read 0 (its AsArray is an empty array).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public abstract class JSONNode
    {
        /// <summary>
        /// In this stub the base node's indexers return a placeholder that equals null and reads as
        /// "" and 0. This applies to strings, numbers, booleans and nulls. In SimpleJSON the base
        /// indexers return null itself, so reading Value through them throws a
        /// NullReferenceException there.
        /// </summary>
        public virtual JSONNode this[string key] { get { return new JSONLazyCreator(); } set { } }
        public virtual JSONNode this[int index] { get { return new JSONLazyCreator(); } set { } }
        public virtual string Value { get { return ""; } set { } }
        public virtual int Count { get { return 0; } }
        public virtual IEnumerable<JSONNode> Children { get { yield break; } }

        public virtual void Add(JSONNode item) { Add(null, item); }
        public virtual void Add(string key, JSONNode item) { }

        public virtual double AsDouble
        {
            get
            {
                double v;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0;
            }
        }
        public virtual int AsInt { get { return (int)AsDouble; } }
        public virtual float AsFloat { get { return (float)AsDouble; } }
        public virtual bool AsBool
        {
            get
            {
                bool v;
                return bool.TryParse(Value, out v) ? v : !string.IsNullOrEmpty(Value);
            }
        }
        public virtual JSONArray AsArray { get { return this as JSONArray; } }
        public virtual JSONObject AsObject { get { return this as JSONObject; } }

        public abstract void WriteTo(StringBuilder sb);
        public override string ToString()
        {
            var sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }

        public static implicit operator string(JSONNode n) { return n == null ? null : n.Value; }
        public static implicit operator JSONNode(string s) { return s == null ? (JSONNode)new JSONNull() : new JSONString(s); }

        private static bool IsNull(object o) { return o == null || o is JSONNull || o is JSONLazyCreator; }
        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return a.Equals(b);
        }
        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
        public override bool Equals(object obj) { return ReferenceEquals(this, obj); }
        public override int GetHashCode() { return base.GetHashCode(); }

        internal static void Quote(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> list = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < list.Count ? list[index] : new JSONLazyCreator(); }
            set
            {
                if (index >= 0 && index < list.Count) list[index] = value ?? new JSONNull();
                else list.Add(value ?? new JSONNull());
            }
        }
        public override JSONNode this[string key] { get { return new JSONLazyCreator(); } set { Add(value); } }
        public override int Count { get { return list.Count; } }
        public override IEnumerable<JSONNode> Children { get { return list; } }
        public override void Add(string key, JSONNode item) { list.Add(item ?? new JSONNull()); }

        public override void WriteTo(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0) sb.Append(',');
                list[i].WriteTo(sb);
            }
            sb.Append(']');
        }
    }

    public class JSONObject : JSONNode
    {
        private readonly List<KeyValuePair<string, JSONNode>> members = new List<KeyValuePair<string, JSONNode>>();

        private int IndexOf(string key)
        {
            for (int i = 0; i < members.Count; i++)
                if (members[i].Key == key) return i;
            return -1;
        }

        public override JSONNode this[string key]
        {
            get { int i = IndexOf(key); return i < 0 ? new JSONLazyCreator() : members[i].Value; }
            set { Add(key, value); }
        }
        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < members.Count ? members[index].Value : new JSONLazyCreator(); }
            set { if (index >= 0 && index < members.Count) members[index] = new KeyValuePair<string, JSONNode>(members[index].Key, value ?? new JSONNull()); }
        }
        public override int Count { get { return members.Count; } }
        public override IEnumerable<JSONNode> Children { get { foreach (var m in members) yield return m.Value; } }
        public IEnumerable<string> Keys { get { foreach (var m in members) yield return m.Key; } }

        /// <summary>A key already present is replaced; a null key gets a fresh unique one.</summary>
        public override void Add(string key, JSONNode item)
        {
            if (key == null) key = Guid.NewGuid().ToString();
            var kv = new KeyValuePair<string, JSONNode>(key, item ?? new JSONNull());
            int i = IndexOf(key);
            if (i < 0) members.Add(kv); else members[i] = kv;
        }

        public override void WriteTo(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < members.Count; i++)
            {
                if (i > 0) sb.Append(',');
                Quote(sb, members[i].Key);
                sb.Append(':');
                members[i].Value.WriteTo(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONString : JSONNode
    {
        private string value;
        public JSONString(string value) { this.value = value; }
        public override string Value { get { return value; } set { this.value = value; } }
        public override void WriteTo(StringBuilder sb) { Quote(sb, value); }
        /// <summary>Equal to a string or string node with the same text, so node == "text" works.</summary>
        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || (obj is string && (string)obj == value) || (obj is JSONString && ((JSONString)obj).value == value);
        }
        public override int GetHashCode() { return value == null ? 0 : value.GetHashCode(); }
    }

    public class JSONNumber : JSONNode
    {
        private double value;
        public JSONNumber(double value) { this.value = value; }
        public override string Value
        {
            get { return value.ToString("R", CultureInfo.InvariantCulture); }
            set { double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out this.value); }
        }
        public override double AsDouble { get { return value; } }
        public override bool AsBool { get { return value != 0; } }
        public override void WriteTo(StringBuilder sb) { sb.Append(Value); }
    }

    public class JSONBool : JSONNode
    {
        private bool value;
        public JSONBool(bool value) { this.value = value; }
        public override string Value { get { return value ? "true" : "false"; } set { bool.TryParse(value, out this.value); } }
        public override bool AsBool { get { return value; } }
        public override double AsDouble { get { return value ? 1 : 0; } }
        public override void WriteTo(StringBuilder sb) { sb.Append(Value); }
    }

    public class JSONNull : JSONNode
    {
        public override string Value { get { return "null"; } set { } }
        public override bool AsBool { get { return false; } }
        public override void WriteTo(StringBuilder sb) { sb.Append("null"); }
    }

    /// <summary>What indexing a missing key or index gives: equals null, reads as "" and 0.</summary>
    public class JSONLazyCreator : JSONNode
    {
        /// <summary>
        /// Anything written through this placeholder is lost here, because it inherits the empty
        /// setters. Its AsArray and AsObject also return containers that are not attached to
        /// anything. In SimpleJSON, a lazy creator attaches whatever is assigned to it, or the
        /// array or object it makes, to the node it was read from.
        /// </summary>
        public override JSONArray AsArray { get { return new JSONArray(); } }
        public override JSONObject AsObject { get { return new JSONObject(); } }
        public override void WriteTo(StringBuilder sb) { sb.Append("null"); }
    }

    public static class JSON
    {
        /// <summary>Parses one JSON value; throws FormatException on malformed text.</summary>
        public static JSONNode Parse(string text)
        {
            if (text == null) return null;
            int pos = 0;
            JSONNode n = ParseValue(text, ref pos);
            SkipSpace(text, ref pos);
            if (pos < text.Length) throw Error(text, pos, "unexpected text after the value");
            return n;
        }

        private static FormatException Error(string s, int pos, string what)
        {
            return new FormatException("JSON Parse: " + what + " at " + pos);
        }

        private static void SkipSpace(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
        }

        private static JSONNode ParseValue(string s, ref int pos)
        {
            SkipSpace(s, ref pos);
            if (pos >= s.Length) throw Error(s, pos, "value expected");
            char c = s[pos];
            if (c == '{') return ParseContainer(s, ref pos, new JSONObject(), '}');
            if (c == '[') return ParseContainer(s, ref pos, new JSONArray(), ']');
            if (c == '"') return new JSONString(ParseString(s, ref pos));
            int start = pos;
            while (pos < s.Length && (char.IsLetterOrDigit(s[pos]) || s[pos] == '-' || s[pos] == '+' || s[pos] == '.')) pos++;
            string token = s.Substring(start, pos - start);
            if (token == "true") return new JSONBool(true);
            if (token == "false") return new JSONBool(false);
            if (token == "null") return new JSONNull();
            double d;
            if (token.Length > 0 && double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                return new JSONNumber(d);
            throw Error(s, start, "bad value '" + token + "'");
        }

        private static JSONNode ParseContainer(string s, ref int pos, JSONNode container, char close)
        {
            bool isObject = close == '}';
            pos++;
            while (true)
            {
                SkipSpace(s, ref pos);
                if (pos >= s.Length) throw Error(s, pos, "'" + close + "' expected");
                if (s[pos] == close) { pos++; return container; } // also after a trailing comma
                string key = null;
                if (isObject)
                {
                    if (s[pos] != '"') throw Error(s, pos, "key expected");
                    key = ParseString(s, ref pos);
                    SkipSpace(s, ref pos);
                    if (pos >= s.Length || s[pos] != ':') throw Error(s, pos, "':' expected");
                    pos++;
                }
                container.Add(key, ParseValue(s, ref pos));
                SkipSpace(s, ref pos);
                if (pos < s.Length && s[pos] == ',') pos++;
                else if (pos >= s.Length || s[pos] != close) throw Error(s, pos, "',' or '" + close + "' expected");
            }
        }

        private static string ParseString(string s, ref int pos)
        {
            var sb = new StringBuilder();
            pos++;
            while (pos < s.Length)
            {
                char c = s[pos++];
                if (c == '"') return sb.ToString();
                if (c != '\\') { sb.Append(c); continue; }
                if (pos >= s.Length) break;
                char e = s[pos++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        if (pos + 4 > s.Length) throw Error(s, pos, "bad \\u escape");
                        sb.Append((char)int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber));
                        pos += 4;
                        break;
                    default: sb.Append(e); break; // \" \\ \/
                }
            }
            throw Error(s, pos, "unterminated string");
        }
    }
}
