// Stands in for SimpleJSON (JSON.Parse, JSONNode, JSONClass): hands the work on to System.Text.Json's JsonNode. A missing member reads as an empty node.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string json)
        {
            return new JSONNode(JsonNode.Parse(json));
        }
    }

    public class JSONNode
    {
        internal readonly JsonNode node;

        internal JSONNode(JsonNode node)
        {
            this.node = node;
        }

        public JSONNode this[string key]
        {
            get
            {
                JsonObject obj = node as JsonObject;
                return new JSONNode(obj != null ? obj[key] : null);
            }
            // This throws unless the node is an object. In SimpleJSON, setting a member on a
            // missing member creates that object, and on any other value it does nothing.
            set
            {
                ((JsonObject)node)[key] = value == null || value.node == null ? null : value.node.DeepClone();
            }
        }

        // A string's text, a number's or a literal's JSON; empty for objects, arrays and missing members.
        public string Value
        {
            get
            {
                JsonValue value = node as JsonValue;
                if (value == null)
                    return string.Empty;
                string text;
                return value.TryGetValue(out text) ? text : value.ToJsonString();
            }
        }

        public int AsInt
        {
            get
            {
                double number;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? (int)number : 0;
            }
        }

        public override string ToString()
        {
            return node == null ? "null" : node.ToJsonString(new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        }

        public static implicit operator JSONNode(string value)
        {
            return new JSONNode(value == null ? null : JsonValue.Create(value));
        }
    }

    public class JSONClass : JSONNode
    {
        public JSONClass() : base(new JsonObject())
        {
        }
    }
}
