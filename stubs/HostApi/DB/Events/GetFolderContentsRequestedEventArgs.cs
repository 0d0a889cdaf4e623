// Stand-in for the host's API: raised when the host's cloud browser opens a folder (no folder id: the project's top);
// a handler sets its folders and models.
using System.Collections.Generic;
using Autodesk.Revit.DB.ForgeDM;

namespace Autodesk.Revit.DB.Events
{
    public class GetFolderContentsRequestedEventArgs : RevitAPIEventArgs
    {
        public GetFolderContentsRequestedEventArgs(string hubId, string region, string projectId, string folderId)
        {
            HubId = hubId;
            Region = region;
            ProjectId = projectId;
            FolderId = folderId;
        }

        public string HubId { get; }
        public string Region { get; }
        public string ProjectId { get; }
        public string FolderId { get; set; }

        /// <summary>Stand-in plumbing: the folders and models set, or null.</summary>
        public IList<CloudFolder> Folders { get; private set; }
        public IList<CloudModel> Models { get; private set; }

        public void SetFolders(IList<CloudFolder> folders) => Folders = folders;

        public void SetModels(IList<CloudModel> models) => Models = models;
    }
}
