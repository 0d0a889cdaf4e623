using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RevitModelingHost.RevitHelpers;

namespace RevitModelingHost
{
    /// <summary>
    /// Which P&amp;ID part each model element is mapped to, read from the document's instance mapping storages. It is
    /// cached per document until the host is next idle.
    /// </summary>
    public class DocumentInstancemappingData
    {
        /// <summary>A mapped element: the storage's owner (line or end part) and the part.</summary>
        public struct PartOwner
        {
            public string OwnerId;
            public string PartId;
            public ElementId StorageId;
        }

        private static readonly Dictionary<int, Dictionary<long, PartOwner>> s_cache = new Dictionary<int, Dictionary<long, PartOwner>>();
        private readonly Document m_doc;
        private readonly Dictionary<long, PartOwner> m_elements;

        public DocumentInstancemappingData(Document doc)
        {
            m_doc = doc;
            if (!s_cache.TryGetValue(doc.GetHashCode(), out m_elements))
            {
                m_elements = ReadAll(doc);
                s_cache[doc.GetHashCode()] = m_elements;
            }
        }

        private static Dictionary<long, PartOwner> ReadAll(Document doc)
        {
            Dictionary<long, PartOwner> elements = new Dictionary<long, PartOwner>();
            foreach (KeyValuePair<string, ElementId> storage in PnIDDataStorageUtils.getAllIntanceMappingDataStorages(doc))
            {
                foreach (KeyValuePair<string, List<long>> part in PnIDDataStorageUtils.ReadInstanceMapping(doc, storage.Value).Mapping)
                {
                    foreach (long id in part.Value)
                    {
                        elements[id] = new PartOwner { OwnerId = storage.Key, PartId = part.Key, StorageId = storage.Value };
                    }
                }
            }
            return elements;
        }

        public static void inValidateCache(Document doc)
        {
            s_cache.Remove(doc.GetHashCode());
        }

        /// <summary>The part an element is mapped to; false when it is mapped to none.</summary>
        public bool TryGetPart(ElementId id, out PartOwner owner) => m_elements.TryGetValue(id.Value, out owner);

        /// <summary>The parts that were mapped through a storage when the data was read.</summary>
        public IEnumerable<string> PartsOfStorage(ElementId storageId) => m_elements.Values.Where(o => o.StorageId == storageId).Select(o => o.PartId);

        /// <summary>Deleted elements are no longer mapped.</summary>
        public void updateMappingDataFromDeletedIds(ICollection<ElementId> deletedIds)
        {
            foreach (ElementId id in deletedIds)
            {
                m_elements.Remove(id.Value);
            }
        }

        /// <summary>Elements that came back (an undo, a reload from central) are mapped again where a storage still names them.</summary>
        public void updateMappingDataFromAddIds(ICollection<ElementId> addedIds)
        {
            Dictionary<long, PartOwner> all = ReadAll(m_doc);
            foreach (ElementId id in addedIds.Where(id => all.ContainsKey(id.Value)))
            {
                m_elements[id.Value] = all[id.Value];
            }
        }
    }
}
