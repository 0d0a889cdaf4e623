// Stand-in for the host's API: the values of one schema's fields on an element; an entity with no schema is not valid.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class Entity
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public Entity() { }

        /// <summary>
        /// A null schema gives an entity that is not valid in this stub, unlike the host, which
        /// throws ArgumentNullException.
        /// </summary>
        public Entity(Schema schema)
        {
            Schema = schema;
        }

        public Schema Schema { get; }

        public bool IsValid() => Schema != null;

        public T Get<T>(string fieldName)
        {
            CheckField(fieldName, typeof(T));
            return Values.TryGetValue(fieldName, out var value) ? (T)value : default(T);
        }

        public void Set<T>(string fieldName, T value)
        {
            CheckField(fieldName, typeof(T));
            Values[fieldName] = value;
        }

        private void CheckField(string fieldName, Type type)
        {
            if (!IsValid())
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The entity is not valid.");
            }
            if (!Schema.Fields.TryGetValue(fieldName, out var fieldType) || fieldType != type)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException($"The schema has no field {fieldName} of type {type.Name}.");
            }
        }
    }
}
