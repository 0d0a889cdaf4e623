// Stand-in for the host's API: the host's debug-mode switches that collaboration add-ins read.
namespace Autodesk.Revit.DB.Collaborate
{
    public static class DebugModeInterface
    {
        /// <summary>Stand-in plumbing: the debug switch that reads the cloud endpoint configuration from a local file.</summary>
        public static bool EndpointConfigFromFile { get; set; }

        public static bool readEndpointConfigFromFile() => EndpointConfigFromFile;
    }
}
