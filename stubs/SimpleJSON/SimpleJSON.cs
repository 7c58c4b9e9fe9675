// Stand-in for the SimpleJSON library: JSON.Parse and read-only JSONNode / JSONArray lookups over
// Newtonsoft's JToken. A missing key or index gives a node that compares equal to null, converts
// to a null string and can be indexed again (giving another missing node); so does a JSON null.
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>The parsed root node, or null when the text is not JSON.</summary>
        public static JSONNode Parse(string aJSON)
        {
            try
            {
                using (var reader = new JsonTextReader(new StringReader(aJSON ?? string.Empty)) { DateParseHandling = DateParseHandling.None })
                {
                    return JSONNode.Wrap(JToken.ReadFrom(reader, new JsonLoadSettings { CommentHandling = CommentHandling.Ignore }));
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }

    public class JSONNode
    {
        /// <summary>The wrapped token; null for a missing node.</summary>
        internal readonly JToken token;

        internal JSONNode(JToken token) { this.token = token; }

        internal static JSONNode Wrap(JToken token) => token is JArray ? new JSONArray(token) : new JSONNode(token);

        bool IsMissing => token == null || token.Type == JTokenType.Null;

        public JSONNode this[string aKey] =>
            Wrap(token is JObject obj && aKey != null && obj.TryGetValue(aKey, out JToken child) ? child : null);

        public JSONNode this[int aIndex] =>
            Wrap(token is JArray arr && aIndex >= 0 && aIndex < arr.Count ? arr[aIndex] : null);

        /// <summary>Children of an array or an object; 0 for anything else.</summary>
        public int Count => token is JContainer c ? c.Count : 0;

        public JSONArray AsArray => this as JSONArray;

        /// <summary>The text of a string, number or bool value; empty for arrays, objects and missing nodes.</summary>
        public string Value
        {
            get
            {
                if (!(token is JValue v) || v.Value == null) return string.Empty;
                if (v.Value is bool b) return b ? "true" : "false";
                return System.Convert.ToString(v.Value, CultureInfo.InvariantCulture);
            }
        }

        public static implicit operator string(JSONNode d) => d == null ? null : d.Value;

        public static bool operator ==(JSONNode a, object b)
        {
            bool aNull = a is null || a.IsMissing;
            bool bNull = b is null || (b is JSONNode n && n.IsMissing);
            if (aNull || bNull) return aNull && bNull;
            return a.Equals(b);
        }

        public static bool operator !=(JSONNode a, object b) => !(a == b);

        public override bool Equals(object obj) =>
            ReferenceEquals(this, obj) || (obj is JSONNode n && JToken.DeepEquals(token, n.token));

        public override int GetHashCode() => token == null ? 0 : token.GetHashCode();
    }

    public class JSONArray : JSONNode
    {
        internal JSONArray(JToken token) : base(token) { }
    }
}
