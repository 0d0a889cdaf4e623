// Stand-in for the cloud gateway's REST client library: reads an item as the kind its extension type names (a cloud workshared model or a plain file).
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Autodesk.Gateway.Client.Entities.Generic
{
    public class ItemConverter : JsonConverter
    {
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType) => typeof(Item).IsAssignableFrom(objectType);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            var json = JObject.Load(reader);
            var item = (string)json.SelectToken("extension.type") == C4RModelItem.C4RModelExtensionType ? new C4RModelItem() : new Item();
            serializer.Populate(json.CreateReader(), item);
            return item;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
    }
}
