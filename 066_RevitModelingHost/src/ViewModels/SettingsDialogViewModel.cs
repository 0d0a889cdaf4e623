/*
 * Builds the settings dialog's three pages from the document. The stored mappings are read first;
 * then, when the document's modeler context has a selected project, the project's services and
 * classes that aren't stored yet are added as empty rows. The object classes are sorted into the
 * pipe, pipe accessory and mechanical tabs by their row type. UpdateContentScreen switches the
 * shown page and notifies the view. Save writes back only the rows that hold a mapping, replacing
 * each field, in one transaction.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using PnIDModeler;
using PnIDModeler.Models;
using RevitModelingHost.RevitHelpers;

namespace RevitModelingHost.ViewModels
{
    /// <summary>
    /// The P&amp;ID settings dialog: the piping system type of each P&amp;ID service, the family type of each P&amp;ID class
    /// (pipes, pipe accessories, mechanical equipment) and the parameter each P&amp;ID property goes to. They are kept in the
    /// document's settings storage; the classes and services of the linked project are offered beside the mapped ones.
    /// </summary>
    public class SettingsDialogViewModel : SettingsViewModel
    {
        public enum SettingsMappingType
        {
            /// <summary>
            /// Stands for no page; UpdateContentScreen shows nothing for it.
            /// </summary>
            eInvalid,
            ePipingSystems,
            eObjectMapping,
            ePropertyMapping
        }

        public SettingsDialogViewModel(Document doc)
        {
            // The context is keyed by the document's hash, the same key the host uses for the
            // active document.
            PnIdModelerContext context = PnIdModelerContext.getPnIDModelerContext(doc.GetHashCode());
            bool hasProject = context != null && context.SelectedProject != null;
            SystemMappings = getSystemMappingData(doc);
            if (hasProject)
            {
                // Services already stored keep their row; only the project's other services are
                // appended, with no system type yet.
                foreach (string service in context.AvailablePnIDServiceNames.Keys.Where(s => SystemMappings.All(m => m.PnIDServiceFullName != s)))
                    SystemMappings.Add(new SystemMapping { PnIDServiceFullName = service });
            }
            List<TabbedObjectMappingViewModel> tabs = new List<TabbedObjectMappingViewModel>();
            foreach (TabbedObjectMappingViewModel.MappingType type in new[] { TabbedObjectMappingViewModel.MappingType.ePipe, TabbedObjectMappingViewModel.MappingType.ePipeAccessory, TabbedObjectMappingViewModel.MappingType.eMechanical })
            {
                ObservableCollection<ObjectMapping> rows = getObjectMappingData(doc, type);
                if (hasProject)
                {
                    // A class joins the tab of its row type when no stored row has its table id;
                    // row types with no tab get null from MappingTypeOf and never match, so they
                    // are left out.
                    foreach (KeyValuePair<string, PartRowType> pnidClass in context.PnIDClassNames2MappingType.Where(c => MappingTypeOf(c.Value) == type && rows.All(r => r.PnIDTableId != c.Key)))
                    {
                        // New rows take their display name and class path from the context; a
                        // class without a path gets a null path, and the tab's filters then match
                        // on its table id.
                        rows.Add(new ObjectMapping
                        {
                            PnIDTableId = pnidClass.Key,
                            PnIDDisplayName = context.GetDisplayNameByTableId(pnidClass.Key),
                            PnIDClassPath = context.PnIDClassNamesAndPath.TryGetValue(pnidClass.Key, out string path) ? path : null,
                        });
                    }
                }
                tabs.Add(new TabbedObjectMappingViewModel(type, rows));
            }
            ObjectMapping = new ObjectMappingViewModel(tabs);
            PropertyMappings = new ObservableCollection<KeyValuePair<string, string>>(getPropertyMappingData(doc));
        }

        public ObservableCollection<SystemMapping> SystemMappings { get; }
        public ObjectMappingViewModel ObjectMapping { get; }
        public ObservableCollection<KeyValuePair<string, string>> PropertyMappings { get; set; }

        /// <summary>The page the dialog shows: the piping systems, the object mapping or the property mapping.</summary>
        public object CurrentContent { get; private set; }

        public void UpdateContentScreen(SettingsMappingType eType)
        {
            switch (eType)
            {
                case SettingsMappingType.ePipingSystems:
                    CurrentContent = SystemMappings;
                    break;
                case SettingsMappingType.eObjectMapping:
                    CurrentContent = ObjectMapping;
                    break;
                case SettingsMappingType.ePropertyMapping:
                    CurrentContent = PropertyMappings;
                    break;
                default:
                    CurrentContent = null;
                    break;
            }
            // The change notice is raised for every page value, including unknown ones, so the
            // view always rebinds.
            RaisePropertyChanged("CurrentContent");
        }

        /// <summary>Writes the mapped rows to the document's settings storage in a transaction.</summary>
        public void Save(Document doc)
        {
            using (Transaction transaction = new Transaction(doc, Resources.ResourceMain.PnIdSettings))
            {
                transaction.Start();
                // Rows still at InvalidElementId are dropped, so unmapping a service removes its
                // stored entry; ToDictionary throws if two rows share a service name.
                PnIDDataStorageUtils.SetSettingsData(doc, PnIDDataStorageUtils.SystemMappingField, SystemMappings
                    .Where(m => m.PipingSystemTypeId != ElementId.InvalidElementId).ToDictionary(m => m.PnIDServiceFullName, m => m.PipingSystemTypeId.Value.ToString()));
                foreach (TabbedObjectMappingViewModel tab in ObjectMapping.Tabs)
                {
                    // Each tab overwrites its own field with its mapped rows, keyed by table id,
                    // storing the type's id as text.
                    PnIDDataStorageUtils.SetSettingsData(doc, FieldOf(tab.Type), tab.ObjectMappings.Where(m => m.IsMapped).ToDictionary(m => m.PnIDTableId, m => m.FamilyTypeId.Value.ToString()));
                }
                // Property rows with an empty value are left out, which removes them from storage.
                PnIDDataStorageUtils.SetSettingsData(doc, PnIDDataStorageUtils.PropertyMappingField, PropertyMappings.Where(p => !string.IsNullOrEmpty(p.Value)).ToDictionary(p => p.Key, p => p.Value));
                transaction.Commit();
            }
        }

        /// <summary>
        /// InlineAssets and Reducer both go to pipe accessories; any other row type gives null and
        /// has no tab.
        /// </summary>
        private static TabbedObjectMappingViewModel.MappingType? MappingTypeOf(PartRowType rowType)
        {
            switch (rowType)
            {
                case PartRowType.PipeLines:
                    return TabbedObjectMappingViewModel.MappingType.ePipe;
                case PartRowType.MechanicalEquipment:
                    return TabbedObjectMappingViewModel.MappingType.eMechanical;
                case PartRowType.InlineAssets:
                case PartRowType.Reducer:
                    return TabbedObjectMappingViewModel.MappingType.ePipeAccessory;
                default:
                    return null;
            }
        }

        /// <summary>
        /// ePipeAccessory and any other value fall through to the accessory field.
        /// </summary>
        private static string FieldOf(TabbedObjectMappingViewModel.MappingType type)
        {
            switch (type)
            {
                case TabbedObjectMappingViewModel.MappingType.ePipe:
                    return PnIDDataStorageUtils.PipeMappingField;
                case TabbedObjectMappingViewModel.MappingType.eMechanical:
                    return PnIDDataStorageUtils.MechanicalMappingField;
                default:
                    return PnIDDataStorageUtils.PipeAccessoryMappingField;
            }
        }

        /// <summary>
        /// Stored values are parsed as long ids; long.Parse throws on text that isn't a number.
        /// </summary>
        public static ObservableCollection<SystemMapping> getSystemMappingData(Document doc) =>
            new ObservableCollection<SystemMapping>(PnIDDataStorageUtils.GetSettingsData(doc, PnIDDataStorageUtils.SystemMappingField)
                .Select(m => new SystemMapping { PnIDServiceFullName = m.Key, PipingSystemTypeId = new ElementId(long.Parse(m.Value)) }));

        /// <summary>
        /// Stored rows show their table id as the display name, because the storage holds only the
        /// id and the type.
        /// </summary>
        public static ObservableCollection<ObjectMapping> getObjectMappingData(Document doc, TabbedObjectMappingViewModel.MappingType type) =>
            new ObservableCollection<ObjectMapping>(PnIDDataStorageUtils.GetSettingsData(doc, FieldOf(type))
                .Select(m => new ObjectMapping { PnIDTableId = m.Key, PnIDDisplayName = m.Key, FamilyTypeId = new ElementId(long.Parse(m.Value)) }));

        /// <summary>
        /// The stored dictionary is returned as read; the constructor copies it into the observable
        /// collection.
        /// </summary>
        public static Dictionary<string, string> getPropertyMappingData(Document doc) =>
            PnIDDataStorageUtils.GetSettingsData(doc, PnIDDataStorageUtils.PropertyMappingField);
    }
}
