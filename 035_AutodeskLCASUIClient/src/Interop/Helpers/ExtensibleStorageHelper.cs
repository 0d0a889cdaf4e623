using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.LCASUIClient.Interop.Helpers
{
    /// <summary>
    /// Keeps job, country and standard settings in a process-wide cache that is read from and
    /// written to one DataStorage element in the model; the cache is shared by every open document.
    /// </summary>
    public class ExtensibleStorageHelper
    {
        /// <summary>
        /// The schema is found by this GUID, so changing it orphans data already saved in existing
        /// models.
        /// </summary>
        private static readonly Guid SchemaGuid = new(@"{77C760EF-E6F9-4B51-A756-F35E33DBD4AC}");

        private static readonly Dictionary<string, string> fieldValues = [];

        /// <summary>
        /// Seeds every field so WriteToStorage can index fieldValues without a missing-key
        /// exception before any read happens.
        /// </summary>
        static ExtensibleStorageHelper()
        {
            fieldValues[StorageFields.JobId.ToString()] = "";
            fieldValues[StorageFields.CountryName.ToString()] = "";
            fieldValues[StorageFields.StandardName.ToString()] = "";
        }

        public static string GetStorageField(StorageFields field)
        {
            // Returns null for a field that was never seeded or set; the seeded fields start as
            // empty strings.
            fieldValues.TryGetValue(field.ToString(), out string value);
            return value;
        }

        public static void SetStorageField(StorageFields field, string value) => fieldValues[field.ToString()] = value;

        public static void ReadfromStorage(Document document)
        {
            var lcasUIClientEntity = GetLCASUIClientEntity(document);
            // With no valid entity in the model, the cache is reset instead of keeping values left
            // over from another document.
            if (lcasUIClientEntity?.IsValid() == true) // We have everything alright
            {
                try
                {
                    foreach (StorageFields field in (StorageFields[])Enum.GetValues(typeof(StorageFields)))
                    {
                        var fieldName = field.ToString();
                        // A field the entity lacks makes Get throw, so every StorageFields member
                        // must also be a schema field.
                        fieldValues[fieldName] = lcasUIClientEntity.Get<string>(fieldName);
                    }
                }
                catch (Exception e)
                {
                    throw;
                }
            }
            else
            {
                // Resets only these three fields; a member added to StorageFields would keep its
                // previous value here.
                SetStorageField(StorageFields.JobId, "");
                SetStorageField(StorageFields.CountryName, "");
                SetStorageField(StorageFields.StandardName, "");
            }
        }

        /// <summary>
        /// Must run inside an open transaction, since it may create a DataStorage element and sets
        /// an entity on it.
        /// </summary>
        public static void WriteToStorage(Document document)
        {
            if (document == null) return;

            // Get the schema
            var schema = GetSchema();

            try
            {
                // Retrieve or create the LCASUIClientDataStorage object
                var dataStorage = GetLCASUIClientDataStorage(document, schema);

                if (dataStorage == null)
                {
                    // Create a new DataStorage object
                    dataStorage = CreateDataStorage(document, schema);
                }

                // Create the new entity for data storage write
                var entity = dataStorage.GetEntity(schema);

                if (entity == null)
                {
                    entity = new Entity(schema);
                }

                // Each StorageFields member needs a schema field and a seeded cache entry, or Set
                // or the indexer throws.
                foreach (StorageFields field in (StorageFields[])Enum.GetValues(typeof(StorageFields)))
                {
                    var fieldName = field.ToString();
                    entity.Set(fieldName, fieldValues[fieldName]);
                }

                // Set the entity on the data storage
                dataStorage.SetEntity(entity);


            }
            catch (Exception e)
            {
                // Handle any exceptions that might occur
                throw;
            }
        }

        /// <summary>
        /// Creates the storage element with an empty entity so that later lookups by schema GUID
        /// find it.
        /// </summary>
        private static DataStorage CreateDataStorage(Document document, Schema schema)
        {
            DataStorage dataStorage = null;

            dataStorage = DataStorage.Create(document);

            // Set the data storage's name to the schema's name
            dataStorage.Name = schema.SchemaName;

            // Create the new entity for data storage write
            Entity entity = new Entity(schema);

            // Set the entity on the data storage
            dataStorage.SetEntity(entity);

            return dataStorage;
        }

        private static DataStorage GetLCASUIClientDataStorage(Document document, Schema schema)
        {
            if (document == null || schema == null) return null;

            // Create a FilteredElementCollector for ExtensibleStorage items
            FilteredElementCollector collector = new FilteredElementCollector(document);

            collector.OfClass(typeof(DataStorage));

            // Returns the first DataStorage carrying the schema; any further matches are ignored.
            return collector.WherePasses(new ExtensibleStorageFilter(schema.GUID)).OfType<DataStorage>().FirstOrDefault();
        }

        /// <summary>
        /// Goes through every DataStorage in the model and returns the first one holding a valid
        /// entity of this schema, or null.
        /// </summary>
        private static Entity GetLCASUIClientEntity(Document document)
        {
            var lcasUIClientEntity = GetSchema();

            FilteredElementCollector collector = new FilteredElementCollector(document);
            FilteredElementCollector collectorStorage = collector.OfClass(typeof(DataStorage));

            foreach (DataStorage storage in collectorStorage)
            {
                // if this entity has our own schema, we found the entity variable for storage update
                var lcasUIClientEntityOnStorage = storage.GetEntity(lcasUIClientEntity);
                if (lcasUIClientEntityOnStorage.IsValid())
                {
                    return lcasUIClientEntityOnStorage;
                }
            }
            return null;
        }

        /// <summary>
        /// A schema can be registered only once per session, so it is looked up before being built.
        /// </summary>
        private static Schema GetSchema()
        {
            var lcasUIClientSchema = Schema.Lookup(SchemaGuid);

            if (lcasUIClientSchema != null) return lcasUIClientSchema;

            SchemaBuilder builder = new SchemaBuilder(SchemaGuid);
            // The schema name has to be unique even between all the Add-Ins in this folder
            builder.SetSchemaName("LCASUIClientSchema");

            // DataStorage Fields for UI Storage
            // Storage fields and names have to be consistent in our addin
            builder.AddSimpleField(StorageFields.JobId.ToString(), typeof(string));
            // These field names and types must match those in schemas already saved in models,
            // since the GUID stays the same.
            builder.AddSimpleField(StorageFields.CountryName.ToString(), typeof(string));
            builder.AddSimpleField(StorageFields.StandardName.ToString(), typeof(string));

            return builder.Finish();
        }
    }
}
