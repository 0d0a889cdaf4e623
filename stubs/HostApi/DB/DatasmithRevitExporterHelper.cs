// Stand-in for the host's API: the host's hardware checks for its scene exporter. The stand-in host renders nothing and has no graphics card.
namespace Autodesk.Revit.DB
{
    public static class DatasmithRevitExporterHelper
    {
        public static bool IsGPUMemoryEnough() => false;
    }
}
