// Stand-in for the host's API: builds a schema of simple fields and registers it.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class SchemaBuilder
    {
        private readonly Guid m_guid;
        private readonly Dictionary<string, Type> m_fields = new Dictionary<string, Type>();
        private string m_schemaName;

        public SchemaBuilder(Guid guid)
        {
            m_guid = guid;
        }

        public void SetSchemaName(string schemaName) => m_schemaName = schemaName;

        /// <summary>
        /// Field names and types go unchecked here, and the builder stays open after Finish, unlike
        /// the host, which throws in both cases.
        /// </summary>
        public void AddSimpleField(string fieldName, Type fieldType)
        {
            if (m_fields.ContainsKey(fieldName))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The schema already has a field of this name.");
            }
            m_fields[fieldName] = fieldType;
        }

        public Schema Finish() => Schema.Register(new Schema(m_guid, m_schemaName, m_fields));
    }
}
