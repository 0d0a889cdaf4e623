// Stand-in for the host's API: which energy model a gbXML export writes, and with which exporter.
namespace Autodesk.Revit.DB
{
    public enum ForceGbxmlExportMode
    {
        ExistingAnalysis,
        IncludeEnergyModel,
        OpenStudio,
        Aim,
        Atf,
    }
}
