/*
 * Collects exported objects grouped by type name and then by ID, along with a running set of
 * property names per type and a per-type schema element that maps each property name to a data
 * type. addFMEElement stores the objects and merges their property names. addSchemaFMEElement
 * merges names too and infers each new property's data type from the first sample value it sees.
 * Both methods feed the same name sets, so getPropertyNamesOfType reflects every property seen
 * through either path. Lookups of an unknown type return false or empty results, except
 * getSchemaOfFMEElementType, which throws SchemaNotDefinedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FMERevitExporter
{
    class FMEElementSet
    {

        /// <summary>
        /// Outer key is the element type, inner key the element ID; the inner dictionary is what
        /// rejects duplicate IDs within a type.
        /// </summary>
        private Dictionary<string, Dictionary<string, FMEElement>> fmeElementSet_;
        /// <summary>
        /// Union of property names per type, filled by both add methods.
        /// </summary>
        private Dictionary<string, HashSet<string>> fmeElementTypePropNames_;

        /// <summary>
        /// One schema element per type, whose properties map a property name to a data type,
        /// "TEXT", "INTEGER" or "REAL", or the value itself when it matches the marker string.
        /// </summary>
        private Dictionary<string, FMEElement> fmeElementTypeSchemas_;


        public FMEElementSet()
        {
            fmeElementSet_ = new Dictionary<string, Dictionary<string, FMEElement>>();
            fmeElementTypePropNames_ = new Dictionary<string, HashSet<string>>();

            fmeElementTypeSchemas_ = new Dictionary<string, FMEElement>();
        }

        /// <summary>
        /// The first value seen for a property name decides its data type; later schema elements
        /// only add names not yet present. For example, "Height"=3.5 first records REAL, and a
        /// later "Height"=2 leaves it as REAL.
        /// </summary>
        public void addSchemaFMEElement(ref FMEElement schemaElement)
        {
            if (!fmeElementTypeSchemas_.ContainsKey(schemaElement.FMEElementType))
            {
                // The schema element gets only the type name here; its properties are added below.
                fmeElementTypeSchemas_[schemaElement.FMEElementType] = new FMEElement();
                fmeElementTypeSchemas_[schemaElement.FMEElementType].FMEElementType = schemaElement.FMEElementType;
            }

            if (!fmeElementTypePropNames_.ContainsKey(schemaElement.FMEElementType))
            {
                fmeElementTypePropNames_[schemaElement.FMEElementType] = new HashSet<string>();
            }
            // Names are merged even when they already exist in the schema, so the name set stays a
            // superset of the schema's names.
            fmeElementTypePropNames_[schemaElement.FMEElementType].UnionWith(schemaElement.getAllPropertyNames());

            var currentSchemaNames = fmeElementTypeSchemas_[schemaElement.FMEElementType].getAllPropertyNames();

            // Except yields only names the schema does not have yet, which keeps earlier type
            // choices fixed.
            foreach (var propName in schemaElement.getAllPropertyNames().Except(currentSchemaNames))
            {
                object value = schemaElement.getProperty(propName);
                if (value != null)  //Should always be the case
                {
                    // Strings and any other non-numeric value fall back to TEXT.
                    object dataType = "TEXT";
                    if (isInteger(value))
                    {
                        dataType = "INTEGER";
                    }
                    else if (isReal(value))
                    {
                        dataType = "REAL";
                    }

                    //Handling data type hints in kind
                    if (value.ToString() == "@###!!!###@")
                    {
                        // When the value's text equals the marker string, the value object itself
                        // is stored as the data type.
                        dataType = value;
                    }
                    fmeElementTypeSchemas_[schemaElement.FMEElementType].addProperty(propName, dataType);
                }
            }

        }

        /// <summary>
        /// Only the first element with a given type and ID is kept; a later duplicate is logged and
        /// dropped, and its property names are not merged.
        /// </summary>
        public void addFMEElement(ref FMEElement element)
        {
            if (!fmeElementSet_.ContainsKey(element.FMEElementType))
            {
                fmeElementSet_[element.FMEElementType] = new Dictionary<string, FMEElement>();
            }

            // Ensures the name set exists so the UnionWith below never hits a missing key.
            if (!fmeElementTypePropNames_.ContainsKey(element.FMEElementType))
            {
                fmeElementTypePropNames_[element.FMEElementType] = new HashSet<string>();
            }
            if (fmeElementSet_[element.FMEElementType].ContainsKey(element.FMEElementID))
            {
                LogFile.logMessage("Non-Unique element addition attempt. Type: " + element.FMEElementType + " ID: " + element.FMEElementID);
                return;
            }
            fmeElementSet_[element.FMEElementType].Add(element.FMEElementID, element);

            //Add the names of the discovered properties into the map
            fmeElementTypePropNames_[element.FMEElementType].UnionWith(element.getAllPropertyNames());
        }

        /// <summary>
        /// Any primitive except char, double and float counts, so int, long, byte and also bool and
        /// IntPtr are classified as INTEGER.
        /// </summary>
        private bool isInteger(object obj)
        {
            if (obj != null)
            {
                Type type = obj.GetType();
                if (type.IsPrimitive &&
                    !(obj is char)  &&
                    !(obj is double) &&
                    !(obj is float))
                {
                    return true;
                }

            }
            return false;

        }

        private bool isReal(object obj)
        {
            if (obj is double ||
                obj is float )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only types added through addFMEElement count; a type known only from a schema returns
        /// false.
        /// </summary>
        public bool containsFMEElementOfType(string fmeElementType)
        {
            bool elementTypeExists = false;

            if (fmeElementSet_.ContainsKey(fmeElementType))
            {
                elementTypeExists = true;
            }

            return elementTypeExists;
        }

        public bool containsFMEElementOfTypeAndID(string elementType, string elementID)
        {
            bool fmeElementExists = false;

            if (fmeElementSet_.ContainsKey(elementType) &&
                fmeElementSet_[elementType].ContainsKey(elementID))
            {
                fmeElementExists = true;
            }

            return fmeElementExists;
        }

        /// <summary>
        /// Returns the live key collection, so it lists only types that hold elements, not
        /// schema-only types.
        /// </summary>
        public IEnumerable<string> getFMEElementTypes()
        {
            return fmeElementSet_.Keys.AsEnumerable();
        }

        /// <summary>
        /// Schemas are filled by addSchemaFMEElement alone, so a type that was only given elements
        /// still throws here.
        /// </summary>
        public FMEElement getSchemaOfFMEElementType(string elementType)
        {
            try
            {
                return fmeElementTypeSchemas_[elementType];
            }
            catch (KeyNotFoundException)
            {
                throw new SchemaNotDefinedException();
            }
        }

        /// <summary>
        /// An unknown type returns false rather than throwing.
        /// </summary>
        public bool propertyNameExistsOnType(string name, string elementType)
        {
            bool propExists = false;
            try
            {
                propExists = fmeElementTypePropNames_[elementType].Contains(name);
            }
            catch (KeyNotFoundException)
            {
                //Type may not exist
            }
            return propExists;
        }

        /// <summary>
        /// Returns a sorted copy, so callers get a stable alphabetical order and cannot change the
        /// stored set.
        /// </summary>
        public IEnumerable<string> getPropertyNamesOfType(string elementType)
        {
            List<string> propNames;
            try
            {
                propNames = fmeElementTypePropNames_[elementType].AsEnumerable().ToList();
                propNames.Sort();
            }
            catch (KeyNotFoundException)
            {
                propNames = new List<string>();
            }

            return propNames;
        }

        /// <summary>
        /// Unknown types yield an empty sequence instead of throwing.
        /// </summary>
        public IEnumerable<FMEElement> getFMEElementsOfType(string elementType)
        {
            try
            {
                return fmeElementSet_[elementType].Values.AsEnumerable();
            }
            catch (KeyNotFoundException)
            {
                return Enumerable.Empty<FMEElement>();
            }
        }
    }
}
