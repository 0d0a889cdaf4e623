// Stand-in for the open IFC exporter's user interface library: the export configurations by name: built-in ones, and those the user
// saved (kept for the session here, as the library keeps them in the model).
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.IFC;

namespace BIM.IFC.Export.UI
{
    public class IFCExportConfigurationsMap
    {
        private static readonly Dictionary<string, IFCExportConfiguration> SavedConfigurations = new Dictionary<string, IFCExportConfiguration>();
        private readonly Dictionary<string, IFCExportConfiguration> m_configurations = new Dictionary<string, IFCExportConfiguration>();

        public IEnumerable<IFCExportConfiguration> Values => m_configurations.Values;

        public void Add(IFCExportConfiguration configuration) => m_configurations[configuration.Name] = configuration;

        public bool HasName(string name) => name != null && m_configurations.ContainsKey(name);

        public IFCExportConfiguration this[string name] => m_configurations[name];

        public void AddBuiltInConfigurations()
        {
            Add(new IFCExportConfiguration { Name = "IFC2x3 Coordination View 2.0", IFCVersion = IFCVersion.IFC2x3CV2, IsBuiltIn = true });
            Add(new IFCExportConfiguration { Name = "IFC2x3 GSA Concept Design BIM 2010", IFCVersion = IFCVersion.IFCCOBIE, SpaceBoundaries = 2, ExportBaseQuantities = true, SplitWallsAndColumns = true, IsBuiltIn = true });
            Add(new IFCExportConfiguration { Name = "IFC4 Reference View", IFCVersion = IFCVersion.IFC4, IsBuiltIn = true });
        }

        public void AddSavedConfigurations()
        {
            foreach (var configuration in SavedConfigurations.Values)
            {
                Add(configuration.Clone());
            }
        }

        /// <summary>Saves every configuration that isn't built in, as the user left it.</summary>
        public void UpdateSavedConfigurations()
        {
            SavedConfigurations.Clear();
            foreach (var configuration in m_configurations.Values.Where(c => !c.IsBuiltIn && c.Name != IFCExportConfiguration.GetInSession().Name))
            {
                SavedConfigurations[configuration.Name] = configuration.Clone();
            }
        }
    }
}
