// Stand-in for the host's API: the options of a gbXML export.
namespace Autodesk.Revit.DB
{
    public class GBXMLExportOptions
    {
        public ForceGbxmlExportMode ForceGbXMLExport { get; set; } = ForceGbxmlExportMode.ExistingAnalysis;
    }
}
