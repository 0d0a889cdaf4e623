// Stand-in for the viewer core library: reads a manifest's items as the class their "role" names
// ("geometry" a DerivativeGeometry, "graphics" or a resource a DerivativeResource).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LightboxCore.Derivatives
{
    public class DerivativeItemListConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(List<DerivativeItem>);

        public override bool CanWrite => false;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            var items = new List<DerivativeItem>();
            foreach (JObject child in JArray.Load(reader))
            {
                var role = (string)child["role"] ?? string.Empty;
                DerivativeItem item;
                if (string.Equals(role, "geometry", StringComparison.OrdinalIgnoreCase))
                {
                    item = new DerivativeGeometry { Role = DerivativeItem.DerivativeItemRole.Geometry, Name = (string)child["name"], Guid = (string)child["guid"],
                        Children = child["children"]?.ToObject<List<DerivativeGeometryItem>>(serializer) };
                }
                else
                {
                    item = new DerivativeResource { Urn = (string)child["urn"],
                        Role = string.Equals(role, "graphics", StringComparison.OrdinalIgnoreCase) ? DerivativeItem.DerivativeItemRole.Graphics : DerivativeItem.DerivativeItemRole.DerivativeResource };
                }
                items.Add(item);
            }
            return items;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
    }
}
