// Stand-in for the host's API: the UI side of an external resource server: it tells the user how browsing and loading its resources went.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;

namespace Autodesk.Revit.UI
{
    public interface IExternalResourceUIServer : IExternalServer
    {
        Guid GetDBServerId();
        void HandleBrowseResult(ExternalResourceUIBrowseResultType resultType, string browsingItemPath);
        void HandleLoadResourceResults(Document document, IList<ExternalResourceLoadData> loadData);
    }
}
