using System;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.CloudWorksharing.DocumentManagement.Link
{
    /// <summary>
    /// The work of the A360 resource server for one resource type. Helpers are not allowed to throw
    /// from the browsing and naming calls; the server keeps what they throw.
    /// </summary>
    internal interface IA360ResourceServerHelper
    {
        void SetUp();

        void TearDown();

        bool SupportsExternalResourceType(ExternalResourceType resourceType);

        bool IsResourceWellFormed(ExternalResourceReference extRef);

        string GetInSessionPath(ExternalResourceReference err, string savedPath);

        void LoadResource(Guid loadRequestId, ExternalResourceType resourceType, ExternalResourceReference desiredResource, ExternalResourceLoadContext loadContext, ExternalResourceLoadContent loadResults);

        void SetupBrowserData(ExternalResourceBrowserData browseData);

        ExternalResourceReference GetExternalResourceReferenceFromModelPath(ModelPath modelPath, ExternalResourceType resourceType);
    }
}
