using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitModelingHost.RevitHelpers;

namespace RevitModelingHost
{
    /// <summary>
    /// Transfer Project Standards of the P&amp;ID settings: from the API context, the source document's mappings are copied
    /// into the target's, each type by its name (a family type by its family's and its own), since element ids differ
    /// between documents; a type the target lacks is left out.
    /// </summary>
    public class TransferPnIDSettingsEventHandler : IExternalEventHandler
    {
        public static TransferPnIDSettingsEventHandler Instance { get; private set; }
        public static ExternalEvent s_transferEvent;

        private Document m_source;
        private Document m_target;

        public static void create()
        {
            Instance = new TransferPnIDSettingsEventHandler();
            s_transferEvent = ExternalEvent.Create(Instance);
        }

        public static void destroy()
        {
            s_transferEvent?.Dispose();
            s_transferEvent = null;
            Instance = null;
        }

        public void setDocuments(Document source, Document target)
        {
            m_source = source;
            m_target = target;
        }

        private static string NameOf(Element type) => type is FamilySymbol symbol ? symbol.Family?.Name + ":" + symbol.Name : type?.GetType().Name + ":" + type?.Name;

        /// <summary>The target's type of the same name as the source's type of the id, as an id string; null when it has none.</summary>
        private string TargetTypeId(string sourceTypeId)
        {
            string name = long.TryParse(sourceTypeId, out long id) ? NameOf(m_source.GetElement(new ElementId(id))) : null;
            Element match = name == null ? null : new FilteredElementCollector(m_target).FirstOrDefault(e => (e is ElementType || e is FamilySymbol) && NameOf(e) == name);
            return match?.Id.Value.ToString();
        }

        public void Execute(UIApplication app)
        {
            if (m_source == null || m_target == null)
                return;
            using (Transaction transaction = new Transaction(m_target, Resources.ResourceMain.PnIdSettings))
            {
                transaction.Start();
                foreach (string field in new[] { PnIDDataStorageUtils.SystemMappingField, PnIDDataStorageUtils.PipeMappingField, PnIDDataStorageUtils.PipeAccessoryMappingField, PnIDDataStorageUtils.MechanicalMappingField })
                {
                    Dictionary<string, string> target = PnIDDataStorageUtils.GetSettingsData(m_target, field);
                    foreach (KeyValuePair<string, string> mapping in PnIDDataStorageUtils.GetSettingsData(m_source, field))
                    {
                        string typeId = TargetTypeId(mapping.Value);
                        if (typeId != null)
                            target[mapping.Key] = typeId;
                    }
                    PnIDDataStorageUtils.SetSettingsData(m_target, field, target);
                }
                Dictionary<string, string> properties = PnIDDataStorageUtils.GetSettingsData(m_target, PnIDDataStorageUtils.PropertyMappingField);
                foreach (KeyValuePair<string, string> mapping in PnIDDataStorageUtils.GetSettingsData(m_source, PnIDDataStorageUtils.PropertyMappingField))
                    properties[mapping.Key] = mapping.Value;
                PnIDDataStorageUtils.SetSettingsData(m_target, PnIDDataStorageUtils.PropertyMappingField, properties);
                transaction.Commit();
            }
            m_source = m_target = null;
        }

        public string GetName() => "TransferPnIDSettingsEventHandler";
    }
}
