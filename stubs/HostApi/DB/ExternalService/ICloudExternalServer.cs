// Stand-in for the host's API: the server of the host's cloud external service: cloud accounts, projects, regions and models.
using System.Collections.Generic;
using Autodesk.Revit.DB.ForgeDM;

namespace Autodesk.Revit.DB.ExternalService
{
    public interface ICloudExternalServer : IExternalServer
    {
        void Execute(CloudProjectInfo data);
        void PublishModel(Document document, ModelPath modelPath);
        bool HasBIM360Accounts();
        IList<CloudHub> GetHubs();
        IList<CloudProject> GetProjects(string hubId, string region);
        IList<string> GetRegions();
        IDictionary<string, string> GetCloudGUIDsByCloudModelInfo(string region, string projectId, string folderId, string modelName);
    }
}
