/*
 * Reads and writes three string fields of an alignment element in one extensible storage entity.
 * Every getter and setter first looks the schema up by its fixed GUID and builds it only when
 * Lookup does not find it, so all calls share one schema. A getter returns null when the element
 * has no valid entity of it. A setter starts a new entity when needed, changes one field and
 * stores the entity back, so the fields already on an existing entity are kept.
 */
using System;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB.Infrastructure
{
    /// <summary>
    ///   The extensible storage an alignment element keeps: its GUID, its alignment data as JSON and the
    ///   stationing units its geometry was made in.
    /// </summary>
    internal static class AlignmentSchema
    {
        /// <summary>
        /// Lookup finds entities written earlier only under this exact value, so changing it leaves
        /// stored alignment data unreachable through this class.
        /// </summary>
        private static readonly Guid SchemaGuid = new Guid("5B8E4B9A-0241-4A5E-9C2D-7A1F3E6D0241");
        private const string GuidField = "GUID";
        private const string JsonField = "JSON";
        private const string StationingUnitsField = "GeometryStationingUnits";

        private static Schema GetSchema()
        {
            var schema = Schema.Lookup(SchemaGuid);
            if (schema != null)
                return schema;

            var builder = new SchemaBuilder(SchemaGuid);
            builder.SetSchemaName("AlignmentSchema");
            builder.AddSimpleField(GuidField, typeof(string));
            builder.AddSimpleField(JsonField, typeof(string));
            builder.AddSimpleField(StationingUnitsField, typeof(string));
            return builder.Finish();
        }

        private static string Get(Element element, string field)
        {
            var entity = element.GetEntity(GetSchema());
            // IsValid is false when the element has no entity of this schema yet, and the getter
            // then gives null instead of reading a field.
            return entity.IsValid() ? entity.Get<string>(field) : null;
        }

        private static void Set(Element element, string field, string value)
        {
            var schema = GetSchema();
            var entity = element.GetEntity(schema);
            // An element with no entity yet gets a new one of this schema before the field is set.
            if (!entity.IsValid())
                entity = new Entity(schema);
            entity.Set(field, value);
            element.SetEntity(entity);
        }

        internal static string GetGUID(Element element) => Get(element, GuidField);

        internal static void SetGUID(Element element, string guid) => Set(element, GuidField, guid);

        internal static string GetJSON(Element element) => Get(element, JsonField);

        internal static void SetJSON(Element element, string json) => Set(element, JsonField, json);

        internal static string GetGeometryStationingUnits(Element element) => Get(element, StationingUnitsField);

        internal static void SetGeometryStationingUnits(Element element, string unitsTypeId) => Set(element, StationingUnitsField, unitsTypeId);
    }
}
