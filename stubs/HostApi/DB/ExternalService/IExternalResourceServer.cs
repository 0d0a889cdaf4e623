// Stand-in for the host's API: a server of the host's external resource service: it browses, names and loads resources.
using System.Collections.Generic;

namespace Autodesk.Revit.DB.ExternalService
{
    public interface IExternalResourceServer : IExternalServer
    {
        bool SupportsExternalResourceType(ExternalResourceType resourceType);
        void SetupBrowserData(ExternalResourceBrowserData browseData);
        bool IsResourceWellFormed(ExternalResourceReference extRef);
        string GetInSessionPath(ExternalResourceReference err, string savedPath);
        bool AreSameResources(IDictionary<string, string> referenceInformation1, IDictionary<string, string> referenceInformation2);
        void LoadResource(System.Guid loadRequestId, ExternalResourceType resourceType, ExternalResourceReference desiredResource, ExternalResourceLoadContext loadContext, ExternalResourceLoadContent loadResults);
    }
}
