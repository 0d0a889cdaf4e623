// Stand-in for the host's API: the options of a synchronization with the central model.
namespace Autodesk.Revit.DB
{
    public class SynchronizeWithCentralOptions
    {
        public string Comment { get; set; } = string.Empty;

        /// <summary>Whether the synchronization goes to a cloud central model.</summary>
        public bool EnableCloudWorksharing { get; set; }
    }
}
