// Stands in for GameSparks' GSJson: JSON text to GSData (objects), List<object> (arrays), long or double (numbers), string, bool, null, and back; hands on to System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GameSparks.Core
{
    public static class GSJson
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals };

        public static object From(string json)
        {
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                return Read(document.RootElement);
            }
        }

        internal static string To(object value)
        {
            return JsonSerializer.Serialize(value, options);
        }

        static object Read(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    GSData data = new GSData();
                    foreach (JsonProperty property in element.EnumerateObject()) data[property.Name] = Read(property.Value);
                    return data;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray()) list.Add(Read(item));
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    long number;
                    return element.TryGetInt64(out number) ? (object)number : element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
