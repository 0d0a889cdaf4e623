// Stand-in for the host's API: an element that only holds extensible storage. An entity is kept in parameters
// named after its schema's GUID (one for the entity, one a field), so it survives the model file.
using System;
using System.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    public class DataStorage : Element
    {
        public DataStorage(Document document) : base(document) { }

        public static DataStorage Create(Document document)
        {
            var storage = new DataStorage(document);
            document.AddElement(storage);
            return storage;
        }

        /// <summary>The entity of the schema; one that is not valid when the element holds none.</summary>
        public Entity GetEntity(Schema schema)
        {
            var key = EntityKey(schema.GUID);
            if (!ParameterStore.ContainsKey(key))
            {
                return new Entity();
            }
            var entity = new Entity(schema);
            foreach (var pair in ParameterStore.Where(pair => pair.Key.StartsWith(key + ":")).ToList())
            {
                entity.Values[pair.Key.Substring(key.Length + 1)] = pair.Value;
            }
            return entity;
        }

        public void SetEntity(Entity entity)
        {
            var key = EntityKey(entity.Schema.GUID);
            ParameterStore[key] = entity.Schema.SchemaName;
            foreach (var pair in entity.Values)
            {
                ParameterStore[key + ":" + pair.Key] = pair.Value;
            }
        }

        internal static string EntityKey(Guid schemaGuid) => "Entity:" + schemaGuid.ToString("D");
    }
}
