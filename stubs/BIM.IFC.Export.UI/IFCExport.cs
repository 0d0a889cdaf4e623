// Stand-in for the open IFC exporter's user interface library: its export dialog, a WPF window where the user picks and edits a
// configuration; it opens on the one named, else the first.
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;

namespace BIM.IFC.Export.UI
{
    public class IFCExport : System.Windows.Window
    {
        private readonly IFCExportConfigurationsMap m_configurations;
        private string m_selected;

        public IFCExport(Document document, IFCExportConfigurationsMap configurations, string initialConfigurationName)
        {
            m_configurations = configurations;
            m_selected = configurations.HasName(initialConfigurationName) ? initialConfigurationName : configurations.Values.First().Name;
            Title = "IFC Export";
        }

        public IFCExportResult Result { get; private set; } = IFCExportResult.Cancel;

        /// <summary>The export button: the selected configuration is the result.</summary>
        public void Export(string configurationName)
        {
            m_selected = configurationName;
            Result = IFCExportResult.ExportButton;
            Close();
        }

        public IFCExportConfiguration GetSelectedConfiguration() => m_configurations[m_selected];

        public string GetFileExtension()
        {
            switch (GetSelectedConfiguration().IFCFileType)
            {
                case IFCFileFormat.IfcXML: return "ifcXML";
                case IFCFileFormat.IfcZIP: return "ifcZIP";
                case IFCFileFormat.IfcXMLZIP: return "ifcXMLZIP";
                default: return "ifc";
            }
        }

        public IFCExportConfigurationsMap GetModifiedConfigurations() => m_configurations;
    }
}
