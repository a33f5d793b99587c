// A small working replacement of MiniJSON (outside code): Json.Deserialize, with the parsing handed on to
// System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        // Dictionary<string, object>, List<object>, string, long, double, bool or null.
        public static object Deserialize(string json)
        {
            using (JsonDocument document = JsonDocument.Parse(json)) return Value(document.RootElement);
        }

        static object Value(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object: return element.EnumerateObject().ToDictionary(p => p.Name, p => Value(p.Value));
                case JsonValueKind.Array: return element.EnumerateArray().Select(Value).ToList();
                case JsonValueKind.String: return element.GetString();
                case JsonValueKind.Number: return element.TryGetInt64(out long number) ? number : (object)element.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
