using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using PnIDModeler;
using PnIDModeler.Models;
using PnIDModeler.ViewModels;
using RevitModelingHost.RevitHelpers;

namespace RevitModelingHost
{
    /// <summary>
    /// The mapping of a document's model elements to the P&amp;ID parts, kept in its instance mapping storages: parts are
    /// placed, mapped, ignored or cleared, and their status read; the parts that model changes touched lose their status,
    /// so that the pane reads it again.
    /// </summary>
    public class PnIdMappingHelper
    {
        private readonly Document m_doc;
        private readonly DocumentInstancemappingData m_mappingData;

        public PnIdMappingHelper(Document doc, DocumentInstancemappingData mappingData)
        {
            m_doc = doc;
            m_mappingData = mappingData;
        }

        /// <summary>The parts mapped to the changed elements.</summary>
        public void clearPartsStatus(Document doc, ICollection<ElementId> elemIds)
        {
            HashSet<string> partIds = new HashSet<string>();
            foreach (ElementId id in elemIds)
            {
                if (m_mappingData.TryGetPart(id, out DocumentInstancemappingData.PartOwner owner))
                    partIds.Add(owner.PartId);
            }
            ClearPartsStatus(doc, partIds);
        }

        /// <summary>Every part of the changed instance mapping storages, as they read now and as they read before.</summary>
        public void clearPartsStatusByDataStorage(Document doc, ICollection<ElementId> storageIds)
        {
            HashSet<string> partIds = new HashSet<string>();
            foreach (ElementId id in storageIds)
            {
                PnIDDataStorageUtils.InstanceMapping mapping = PnIDDataStorageUtils.ReadInstanceMapping(doc, id);
                partIds.UnionWith(mapping.Mapping.Keys);
                partIds.UnionWith(mapping.Ignored);
                partIds.UnionWith(m_mappingData.PartsOfStorage(id));
            }
            ClearPartsStatus(doc, partIds);
        }

        /// <summary>The parts of the document's project lose their status, so that the pane reads it again.</summary>
        internal static void ClearPartsStatus(Document doc, HashSet<string> partIds)
        {
            PnIdModelerContext context = PnIdModelerContext.getPnIDModelerContext(doc.GetHashCode());
            if (partIds.Count == 0 || context == null || context.SelectedProject == null)
                return;
            foreach (PartInfoViewModel part in context.getAllPartsByProject(PnIDKey.NewProjectIdKey(context.SelectedProject.Id)).Where(p => partIds.Contains(p.PartId)))
            {
                part.clearMappingStatus();
            }
        }

        /// <summary>The settings field of the family types that parts of the row type are placed with.</summary>
        private static string MappingField(PartRowType rowType)
        {
            switch (rowType)
            {
                case PartRowType.PipeLines:
                    return PnIDDataStorageUtils.PipeMappingField;
                case PartRowType.MechanicalEquipment:
                    return PnIDDataStorageUtils.MechanicalMappingField;
                default:
                    return PnIDDataStorageUtils.PipeAccessoryMappingField;
            }
        }

        /// <summary>The storage of the part's owner: its own when it is a start or end part that is no pipe, else its line's.</summary>
        private ElementId OwnerStorage(PartInfoViewModel partInfo, out string ownerId)
        {
            Dictionary<string, ElementId> storages = PnIDDataStorageUtils.getAllIntanceMappingDataStorages(m_doc);
            ownerId = storages.ContainsKey(partInfo.PartId) ? partInfo.PartId : partInfo.LineId;
            return storages.TryGetValue(ownerId, out ElementId id) ? id : null;
        }

        /// <summary>Changes the part's entry of its owner's storage in a transaction; false when nothing changed.</summary>
        private bool ChangeMapping(PartInfoViewModel partInfo, string transactionName, Func<PnIDDataStorageUtils.InstanceMapping, bool> change)
        {
            using (Transaction transaction = new Transaction(m_doc, transactionName))
            {
                transaction.Start();
                ElementId storageId = OwnerStorage(partInfo, out string ownerId);
                Element storage = storageId == null ? DataStorage.Create(m_doc) : m_doc.GetElement(storageId);
                PnIDDataStorageUtils.InstanceMapping mapping = PnIDDataStorageUtils.ReadInstanceMapping(m_doc, storage.Id);
                if (!change(mapping))
                {
                    transaction.RollBack();
                    return false;
                }
                PnIDDataStorageUtils.WriteInstanceMapping(storage, ownerId, mapping);
                return transaction.Commit() == TransactionStatus.Committed;
            }
        }

        private static string Property(PartInfoViewModel partInfo, string name) =>
            partInfo.PartRow.Properties.TryGetValue(name, out object value) && value != null ? value.ToString() : null;

        /// <summary>
        /// Places a model element for the part with the family type that the settings map its class to (a pipe of the
        /// system type mapped to its service, else a family instance), sets the mapped parameters to the part's properties
        /// and maps the part to it; null, with the reason, when the class is mapped to no type of the document.
        /// </summary>
        public ElementId PlacePart(PartInfoViewModel partInfo, int index, out string error)
        {
            error = null;
            string className = partInfo.PartType;
            Element type = PnIDDataStorageUtils.GetSettingsData(m_doc, MappingField(partInfo.RowType)).TryGetValue(className, out string typeId) && long.TryParse(typeId, out long id)
                ? m_doc.GetElement(new ElementId(id)) : null;
            if (!(type is ElementType || type is FamilySymbol))
            {
                error = "No family type is mapped to the P&ID class " + className + ".";
                return null;
            }
            ElementId placed = null;
            ChangeMapping(partInfo, "Place P&ID Part", mapping =>
            {
                XYZ origin = new XYZ(10.0 * Math.Max(index, 0), 0, 0);
                Element element;
                if (partInfo.RowType == PartRowType.PipeLines)
                {
                    string service = Property(partInfo, "Service");
                    ElementId systemTypeId = service != null && PnIDDataStorageUtils.GetSettingsData(m_doc, PnIDDataStorageUtils.SystemMappingField).TryGetValue(service, out string systemType)
                        ? new ElementId(long.Parse(systemType)) : ElementId.InvalidElementId;
                    Level level = new FilteredElementCollector(m_doc).OfClass(typeof(Level)).Cast<Level>().FirstOrDefault();
                    element = Pipe.Create(m_doc, systemTypeId, type.Id, level?.Id ?? ElementId.InvalidElementId, origin, origin + new XYZ(10.0, 0, 0));
                }
                else
                {
                    element = m_doc.Create.NewFamilyInstance(origin, (FamilySymbol)type, StructuralType.NonStructural);
                }
                foreach (KeyValuePair<string, string> property in PnIDDataStorageUtils.GetSettingsData(m_doc, PnIDDataStorageUtils.PropertyMappingField))
                {
                    string value = Property(partInfo, property.Key);
                    if (value != null)
                        element.LookupParameter(property.Value)?.Set(value);
                }
                mapping.Ignored.Remove(partInfo.PartId);
                mapping.Mapping[partInfo.PartId] = new List<long> { element.Id.Value };
                placed = element.Id;
                return true;
            });
            return placed;
        }

        public bool MapPart(PartInfoViewModel partInfo, ICollection<ElementId> elementIds) => ChangeMapping(partInfo, "Map P&ID Part", mapping =>
        {
            mapping.Ignored.Remove(partInfo.PartId);
            mapping.Mapping[partInfo.PartId] = elementIds.Select(id => id.Value).ToList();
            return true;
        });

        public bool ClearMap(PartInfoViewModel partInfo) =>
            ChangeMapping(partInfo, "Clear P&ID Mapping", mapping => mapping.Mapping.Remove(partInfo.PartId) | mapping.Ignored.Remove(partInfo.PartId));

        public bool IgnorePart(PartInfoViewModel partInfo, bool bIgnore) =>
            ChangeMapping(partInfo, "Ignore P&ID Part", mapping => bIgnore ? mapping.Ignored.Add(partInfo.PartId) : mapping.Ignored.Remove(partInfo.PartId));

        /// <summary>The live model elements the part is mapped to, and whether it is ignored.</summary>
        public List<Element> MappedElements(PartInfoViewModel partInfo, out bool ignored)
        {
            ignored = false;
            ElementId storageId = OwnerStorage(partInfo, out string ownerId);
            if (storageId == null)
                return new List<Element>();
            PnIDDataStorageUtils.InstanceMapping mapping = PnIDDataStorageUtils.ReadInstanceMapping(m_doc, storageId);
            ignored = mapping.Ignored.Contains(partInfo.PartId);
            return mapping.Mapping.TryGetValue(partInfo.PartId, out List<long> ids)
                ? ids.Select(id => m_doc.GetElement(new ElementId(id))).Where(e => e != null).ToList()
                : new List<Element>();
        }

        public PartStatus GetPartStatus(PartInfoViewModel partInfo)
        {
            List<Element> elements = MappedElements(partInfo, out bool ignored);
            if (ignored)
                return PartStatus.Ignore;
            if (elements.Count == 0)
                return PartStatus.NotMapped;
            return GetPartMatchStatus(partInfo).Any(m => m.PropertyMismatch) ? PartStatus.MappedWithIssues : PartStatus.Mapped;
        }

        /// <summary>
        /// The part's class against the family type of its mapped element, and each mapped property against the element's
        /// parameter.
        /// </summary>
        public List<PnIdRevitPropertyMapping> GetPartMatchStatus(PartInfoViewModel partInfo)
        {
            List<PnIdRevitPropertyMapping> result = new List<PnIdRevitPropertyMapping>();
            Element element = MappedElements(partInfo, out bool ignored).FirstOrDefault();
            if (element == null)
                return result;
            PnIDDataStorageUtils.GetSettingsData(m_doc, MappingField(partInfo.RowType)).TryGetValue(partInfo.PartType, out string mappedType);
            result.Add(new PnIdRevitPropertyMapping
            {
                PnIDPropertyName = "PnPClassName",
                PnIDPropertyValue = partInfo.PartType,
                RevitBuiltInParamActualValue = m_doc.GetElement(element.GetTypeId())?.Name ?? string.Empty,
                PropertyMismatch = mappedType != null && mappedType != element.GetTypeId().Value.ToString(),
            });
            foreach (KeyValuePair<string, string> property in PnIDDataStorageUtils.GetSettingsData(m_doc, PnIDDataStorageUtils.PropertyMappingField))
            {
                string pnidValue = Property(partInfo, property.Key) ?? string.Empty;
                string revitValue = element.LookupParameter(property.Value)?.AsValueString() ?? string.Empty;
                result.Add(new PnIdRevitPropertyMapping
                {
                    PnIDPropertyName = property.Key,
                    PnIDPropertyValue = pnidValue,
                    RevitBuiltInParamActualValue = revitValue,
                    PropertyMismatch = pnidValue != revitValue,
                });
            }
            return result;
        }
    }
}
