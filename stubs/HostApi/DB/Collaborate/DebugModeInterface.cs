// Stand-in for the host's API: the host's debug-mode switches that collaboration add-ins read.
namespace Autodesk.Revit.DB.Collaborate
{
    public static class DebugModeInterface
    {
        /// <summary>Stand-in plumbing: the debug switch that reads the cloud endpoint configuration from a local file.</summary>
        public static bool EndpointConfigFromFile { get; set; }

        public static bool readEndpointConfigFromFile() => EndpointConfigFromFile;

        /// <summary>Stand-in plumbing: cloud collaboration is on once an add-in turns it on.</summary>
        public static bool EnableCloudCollaboration { get; private set; }

        public static void turnOnEnableCloudCollaboration() => EnableCloudCollaboration = true;

        /// <summary>Stand-in plumbing: the debug switch that makes management-client calls fail at random (off unless a test sets it).</summary>
        public static bool ManagementClientRandomExceptions { get; set; }

        public static bool getManagementClientRandomExceptions() => ManagementClientRandomExceptions;

        /// <summary>Stand-in plumbing: the debug switch that shows the collaborate commands on the ribbon (on unless a test turns it off).</summary>
        public static bool EnableCollaborationInRibbon { get; set; } = true;

        public static bool getEnableCollaborationInRibbon() => EnableCollaborationInRibbon;
    }
}
