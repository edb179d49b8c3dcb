// Stand-in for SimpleJSON (not served on NuGet): the parsing is handed on to System.Text.Json.
// A missing key gives a node that converts to null, 0 and false.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON) => new JSONNode(JsonDocument.Parse(aJSON).RootElement);
    }

    public class JSONNode
    {
        private readonly JsonElement m_pElement;

        internal JSONNode(JsonElement element) { m_pElement = element; }

        /// <summary>The items of an array or the values of an object.</summary>
        public IEnumerable<JSONNode> Children =>
            m_pElement.ValueKind == JsonValueKind.Array ? m_pElement.EnumerateArray().Select(e => new JSONNode(e))
            : m_pElement.ValueKind == JsonValueKind.Object ? m_pElement.EnumerateObject().Select(p => new JSONNode(p.Value))
            : Enumerable.Empty<JSONNode>();

        public JSONNode this[string aKey] =>
            new JSONNode(m_pElement.ValueKind == JsonValueKind.Object && m_pElement.TryGetProperty(aKey, out JsonElement e) ? e : default);

        public string Value =>
            m_pElement.ValueKind == JsonValueKind.String ? m_pElement.GetString()
            : m_pElement.ValueKind == JsonValueKind.Undefined || m_pElement.ValueKind == JsonValueKind.Null ? null
            : m_pElement.GetRawText();

        public int AsInt => int.TryParse(Value, out int n) ? n : 0;

        public bool AsBool => bool.TryParse(Value, out bool b) && b;

        public static implicit operator string(JSONNode d) => d?.Value;
    }
}
