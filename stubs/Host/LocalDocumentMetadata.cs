// Stand-in for the host CAD program: what it hands the cloud model services about the open local copy of a cloud model: its
// central's region, project and model, the local copy's own GUID, and the latest central version and episode that the host's
// cloud cache knows; and its central-locked callback, which the stand-in has none of (its patient access waits by itself).
using System;
using Autodesk.Revit.CloudWorksharing.ModelData;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Collaborate;

namespace Host
{
    internal class LocalDocumentMetadata : ILocalDocumentMetadataAccessor, ICentralLockedCallBackWrapper
    {
        public LocalDocumentMetadata(Document document)
        {
            var central = document.GetWorksharingCentralModelPath();
            Region = central.Region;
            ProjectGuid = central.GetProjectGUID();
            CentralModelGuid = central.GetModelGUID();
            LocalModelGuid = document.CreationGUID;
            (LatestVersionNumber, LatestEpisodeGuid) = CloudCentralModels.Latest.TryGetValue(CentralModelGuid, out var latest) ? latest : (0, Guid.Empty);
        }

        public Guid LatestEpisodeGuid { get; }
        public int LatestVersionNumber { get; }
        public string LatestVersionUrn => null;
        public string Region { get; }
        public Guid ProjectGuid { get; }
        public Guid CentralModelGuid { get; }
        public Guid LocalModelGuid { get; }

        public IntPtr getCentralLockedCallback() => IntPtr.Zero;
    }
}
