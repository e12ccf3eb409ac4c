// Stand-in for SimpleJSON, which NuGet does not serve: the members ServerManager and AdsManager
// call, handed on to System.Text.Json.Nodes. A missing key or index gives a node whose string is
// null, and indexing past it does not throw.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public class JSONNode
    {
        static readonly JsonSerializerOptions relaxed = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        readonly JsonNode node;

        internal JSONNode(JsonNode node) { this.node = node; }

        public JSONNode this[string key] => new JSONNode(node is JsonObject o && o.TryGetPropertyValue(key, out JsonNode value) ? value : null);

        public JSONNode this[int index] => new JSONNode(node is JsonArray a && index >= 0 && index < a.Count ? a[index] : null);

        // A string value comes out plain, any other value as its JSON text.
        public static explicit operator string(JSONNode n) =>
            n.node == null ? null : n.node.GetValueKind() == JsonValueKind.String ? n.node.GetValue<string>() : n.ToString();

        // Compact JSON: a string keeps its quotes and an array its brackets.
        public override string ToString() => node == null ? "" : node.ToJsonString(relaxed);
    }

    public static class JSON
    {
        public static JSONNode Parse(string text) => new JSONNode(JsonNode.Parse(text));
    }
}
