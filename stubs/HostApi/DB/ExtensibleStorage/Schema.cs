// Stand-in for the host's API: a schema of extensible storage, registered once a session under its GUID.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class Schema
    {
        private static readonly Dictionary<Guid, Schema> s_schemas = new Dictionary<Guid, Schema>();

        internal Schema(Guid guid, string schemaName, IDictionary<string, Type> fields)
        {
            GUID = guid;
            SchemaName = schemaName;
            Fields = fields;
        }

        public Guid GUID { get; }
        public string SchemaName { get; }
        internal IDictionary<string, Type> Fields { get; }

        public static Schema Lookup(Guid guid)
        {
            lock (s_schemas)
            {
                return s_schemas.TryGetValue(guid, out var schema) ? schema : null;
            }
        }

        internal static Schema Register(Schema schema)
        {
            lock (s_schemas)
            {
                if (s_schemas.ContainsKey(schema.GUID))
                {
                    throw new Autodesk.Revit.Exceptions.InvalidOperationException("A schema with this GUID is already registered.");
                }
                s_schemas[schema.GUID] = schema;
                return schema;
            }
        }
    }
}
