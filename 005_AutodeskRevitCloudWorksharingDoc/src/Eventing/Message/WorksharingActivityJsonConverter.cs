/*
 * Deserializes worksharing activity messages from JSON and picks the concrete activity class from
 * each activity object's "Type" text. The serializer registers the converter in its settings, so
 * every WorksharingActivity value met during deserialization goes through ReadJson, which builds
 * the mapped instance and lets the serializer fill its properties.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DocumentExtensions.Eventing.Events;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.CloudWorksharing.DocumentExtensions.Eventing.Message
{
    public class WorksharingActivityJsonConverter : CustomCreationConverter<WorksharingActivity>
    {
        /// <summary>
        /// Maps "Type" text to the class to build; "model.sync" is the only entry, so any other
        /// value is rejected.
        /// </summary>
        private static Dictionary<string, Type> sTypeMaps = new Dictionary<string, Type>
        {
            { "model.sync", typeof(ModelSyncActivity) }
        };

        /// <summary>
        /// ReadJson builds the instance itself, so this is never reached through it, and any direct
        /// call throws.
        /// </summary>
        public override WorksharingActivity Create(Type objectType)
        {
            throw new NotImplementedException("ReadJson should have created the object");
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JObject jObject = JObject.Load(reader);
            object target;
            var type = (string)jObject.Property("Type");
            if (sTypeMaps.ContainsKey(type))
            {
                target = Activator.CreateInstance(sTypeMaps[type]);
            }
            else
            {
                throw new NotSupportedException($"{type} is not supported");
            }

            // Populate copies the JSON properties onto the new instance with the same serializer,
            // so its settings and converters still apply to nested values.
            serializer.Populate(jObject.CreateReader(), target);
            return target;
        }
    }

    public static class WorksharingActivityMessageSerializer
    {
        public static WorksharingActivityMessage Deserialize(string json)
        {
            // Dates are read as UTC in ISO format.
            var settings = new JsonSerializerSettings
            {
                DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                DateFormatHandling = DateFormatHandling.IsoDateFormat
            };
            settings.Converters.Add(new WorksharingActivityJsonConverter());

            return JsonConvert.DeserializeObject<WorksharingActivityMessage>(json, settings);
        }
    }
}
