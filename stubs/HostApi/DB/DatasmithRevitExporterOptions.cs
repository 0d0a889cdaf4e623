// Stand-in for the host's API: the switches of the host's scene exporter, which the host takes from its debug modes.
namespace Autodesk.Revit.DB
{
    public static class DatasmithRevitExporterOptions
    {
        public static bool IsOptionSet(string option) => Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet(option);
    }
}
