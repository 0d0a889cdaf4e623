using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Newtonsoft.Json;

namespace RevitModelingHost.RevitHelpers
{
    /// <summary>
    /// The P&amp;ID data a document keeps in extensible storage, each kind on its own DataStorage element: the associated
    /// project (one storage), the settings (one storage: system, object and property mappings) and the instance mapping
    /// (one storage a line, or a start or end part that is no pipe, with the model elements each part is mapped to and
    /// the parts that are ignored).
    /// </summary>
    public static class PnIDDataStorageUtils
    {
        private static readonly Guid s_projectInfoSchemaId = new Guid("6A0F5D0E-4F4B-4C2A-9F44-0660000000A1");
        private static readonly Guid s_settingsSchemaId = new Guid("6A0F5D0E-4F4B-4C2A-9F44-0660000000A2");
        private static readonly Guid s_instanceMappingSchemaId = new Guid("6A0F5D0E-4F4B-4C2A-9F44-0660000000A3");

        public const string SystemMappingField = "SystemMapping";
        public const string PipeMappingField = "PipeMapping";
        public const string PipeAccessoryMappingField = "PipeAccessoryMapping";
        public const string MechanicalMappingField = "MechanicalMapping";
        public const string PropertyMappingField = "PropertyMapping";

        private static Schema GetSchema(Guid guid, string name, params string[] fields)
        {
            Schema schema = Schema.Lookup(guid);
            if (schema != null)
                return schema;
            SchemaBuilder builder = new SchemaBuilder(guid);
            builder.SetSchemaName(name);
            foreach (string field in fields)
            {
                builder.AddSimpleField(field, typeof(string));
            }
            return builder.Finish();
        }

        public static Schema GetProjectInfoSchema() =>
            GetSchema(s_projectInfoSchemaId, "PnIDProjectInfo", "Region", "ProjectId", "ProjectName", "Thumbnail");

        public static Schema GetPnIdSettingsSchema() =>
            GetSchema(s_settingsSchemaId, "PnIDSettings", SystemMappingField, PipeMappingField, PipeAccessoryMappingField, MechanicalMappingField, PropertyMappingField);

        public static Schema GetInstanceMappingSchema() =>
            GetSchema(s_instanceMappingSchemaId, "PnIDInstanceMapping", "OwnerId", "Mapping", "Ignored");

        /// <summary>The first storage of the document that holds an entity of the schema, else null.</summary>
        public static DataStorage LookupDataStorage(Document doc, Schema schema) => AllDataStorages(doc, schema).FirstOrDefault();

        private static IEnumerable<DataStorage> AllDataStorages(Document doc, Schema schema) =>
            new FilteredElementCollector(doc).OfClass(typeof(DataStorage)).WherePasses(new ExtensibleStorageFilter(schema.GUID)).Cast<DataStorage>();

        /// <summary>Registers the schemas of the current version, so that the document's storages read with them.</summary>
        public static void UpgradeDataStorage(Document doc)
        {
            GetProjectInfoSchema();
            GetPnIdSettingsSchema();
            GetInstanceMappingSchema();
        }

        private static string GetString(Document doc, Schema schema, string field)
        {
            DataStorage storage = LookupDataStorage(doc, schema);
            return storage == null ? null : storage.GetEntity(schema).Get<string>(field);
        }

        public static string GetAssociatedProjectIdData(Document doc) => GetString(doc, GetProjectInfoSchema(), "ProjectId");
        public static string GetAssociatedProjectRegion(Document doc) => GetString(doc, GetProjectInfoSchema(), "Region");
        public static string GetAssociatedProjectName(Document doc) => GetString(doc, GetProjectInfoSchema(), "ProjectName");
        public static string GetAssociatedProjectThumbnail(Document doc) => GetString(doc, GetProjectInfoSchema(), "Thumbnail");

        /// <summary>Creates the project and settings storages that the document lacks (inside the caller's transaction).</summary>
        public static void SetupDataStoragesOnDocumentOpened(Document doc)
        {
            foreach (Schema schema in new[] { GetProjectInfoSchema(), GetPnIdSettingsSchema() })
            {
                if (LookupDataStorage(doc, schema) == null)
                {
                    DataStorage.Create(doc).SetEntity(new Entity(schema));
                }
            }
        }

        public static void SetAssociatedProjectInfoData(Document doc, string region, string projectId, string projectName, string thumbnail)
        {
            Schema schema = GetProjectInfoSchema();
            DataStorage storage = LookupDataStorage(doc, schema) ?? DataStorage.Create(doc);
            Entity entity = new Entity(schema);
            entity.Set("Region", region ?? string.Empty);
            entity.Set("ProjectId", projectId ?? string.Empty);
            entity.Set("ProjectName", projectName ?? string.Empty);
            entity.Set("Thumbnail", thumbnail ?? string.Empty);
            storage.SetEntity(entity);
        }

        /// <summary>
        /// The document is linked to another project: the project information and every instance mapping go, and the
        /// settings too unless they are kept (inside the caller's transaction).
        /// </summary>
        public static void ClearDataStoragesOnPnIdProjectChanged(Document doc, bool bKeepSettingData)
        {
            List<ElementId> ids = AllDataStorages(doc, GetProjectInfoSchema()).Concat(AllDataStorages(doc, GetInstanceMappingSchema())).Select(s => s.Id).ToList();
            if (!bKeepSettingData)
            {
                ids.AddRange(AllDataStorages(doc, GetPnIdSettingsSchema()).Select(s => s.Id));
            }
            doc.Delete(ids);
        }

        /// <summary>A settings field (a mapping from a key to a value); empty when the document has none.</summary>
        public static Dictionary<string, string> GetSettingsData(Document doc, string field)
        {
            string data = GetString(doc, GetPnIdSettingsSchema(), field);
            return string.IsNullOrEmpty(data) ? new Dictionary<string, string>() : JsonConvert.DeserializeObject<Dictionary<string, string>>(data);
        }

        /// <summary>Writes a settings field, making the settings storage if the document has none (inside the caller's transaction).</summary>
        public static void SetSettingsData(Document doc, string field, IDictionary<string, string> mapping)
        {
            Schema schema = GetPnIdSettingsSchema();
            DataStorage storage = LookupDataStorage(doc, schema) ?? DataStorage.Create(doc);
            Entity entity = storage.GetEntity(schema);
            if (!entity.IsValid())
                entity = new Entity(schema);
            entity.Set(field, JsonConvert.SerializeObject(mapping));
            storage.SetEntity(entity);
        }

        /// <summary>The instance mapping storages by their owner: a line's id, or a start or end part's that is no pipe.</summary>
        public static Dictionary<string, ElementId> getAllIntanceMappingDataStorages(Document doc)
        {
            Schema schema = GetInstanceMappingSchema();
            Dictionary<string, ElementId> storages = new Dictionary<string, ElementId>();
            foreach (DataStorage storage in AllDataStorages(doc, schema))
            {
                storages[storage.GetEntity(schema).Get<string>("OwnerId")] = storage.Id;
            }
            return storages;
        }

        /// <summary>
        /// After a project sync: one instance mapping storage a line and a start or end part that is no pipe, made in a
        /// transaction of its own; the storages of owners no longer in the project go. False when the project has no line.
        /// </summary>
        public static bool SetupDataStorages4InstanceMapping(Document doc, HashSet<string> allLineIds, HashSet<string> allLineEndIds)
        {
            if (allLineIds == null || allLineIds.Count == 0)
                return false;
            HashSet<string> owners = new HashSet<string>(allLineIds);
            if (allLineEndIds != null)
                owners.UnionWith(allLineEndIds);
            Dictionary<string, ElementId> storages = getAllIntanceMappingDataStorages(doc);
            List<string> missing = owners.Where(o => !storages.ContainsKey(o)).ToList();
            List<ElementId> stale = storages.Where(s => !owners.Contains(s.Key)).Select(s => s.Value).ToList();
            if (missing.Count + stale.Count == 0)
                return true;
            using (Transaction transaction = new Transaction(doc, "P&ID Instance Mapping"))
            {
                transaction.Start();
                doc.Delete(stale);
                foreach (string owner in missing)
                {
                    WriteInstanceMapping(DataStorage.Create(doc), owner, new InstanceMapping());
                }
                return transaction.Commit() == TransactionStatus.Committed;
            }
        }

        /// <summary>What one storage keeps: the elements each part is mapped to, and the parts ignored.</summary>
        public class InstanceMapping
        {
            public Dictionary<string, List<long>> Mapping = new Dictionary<string, List<long>>();
            public HashSet<string> Ignored = new HashSet<string>();
        }

        public static InstanceMapping ReadInstanceMapping(Document doc, ElementId storageId)
        {
            Schema schema = GetInstanceMappingSchema();
            Entity entity = doc.GetElement(storageId)?.GetEntity(schema);
            InstanceMapping mapping = new InstanceMapping();
            if (entity == null || !entity.IsValid())
                return mapping;
            string map = entity.Get<string>("Mapping");
            string ignored = entity.Get<string>("Ignored");
            if (!string.IsNullOrEmpty(map))
                mapping.Mapping = JsonConvert.DeserializeObject<Dictionary<string, List<long>>>(map);
            if (!string.IsNullOrEmpty(ignored))
                mapping.Ignored = JsonConvert.DeserializeObject<HashSet<string>>(ignored);
            return mapping;
        }

        /// <summary>Deleted elements are taken out of every instance mapping storage that names them; returns the parts they were mapped to.</summary>
        public static HashSet<string> RemoveDeletedElements(Document doc, ICollection<ElementId> deletedIds)
        {
            HashSet<long> deleted = new HashSet<long>(deletedIds.Select(id => id.Value));
            HashSet<string> parts = new HashSet<string>();
            foreach (KeyValuePair<string, ElementId> storage in getAllIntanceMappingDataStorages(doc))
            {
                InstanceMapping mapping = ReadInstanceMapping(doc, storage.Value);
                List<string> touched = mapping.Mapping.Where(m => m.Value.Any(deleted.Contains)).Select(m => m.Key).ToList();
                if (touched.Count == 0)
                    continue;
                foreach (string part in touched)
                {
                    mapping.Mapping[part].RemoveAll(deleted.Contains);
                    if (mapping.Mapping[part].Count == 0)
                        mapping.Mapping.Remove(part);
                }
                WriteInstanceMapping(doc.GetElement(storage.Value), storage.Key, mapping);
                parts.UnionWith(touched);
            }
            return parts;
        }

        /// <summary>Writes a storage's mapping (inside the caller's transaction).</summary>
        public static void WriteInstanceMapping(Element storage, string ownerId, InstanceMapping mapping)
        {
            Entity entity = new Entity(GetInstanceMappingSchema());
            entity.Set("OwnerId", ownerId);
            entity.Set("Mapping", JsonConvert.SerializeObject(mapping.Mapping));
            entity.Set("Ignored", JsonConvert.SerializeObject(mapping.Ignored));
            storage.SetEntity(entity);
        }
    }
}
