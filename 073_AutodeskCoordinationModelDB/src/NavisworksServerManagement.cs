using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.CoordinationModelDB
{
    /// <summary>
    /// The local coordination model links of a document.
    /// </summary>
    public static class NavisworksServerManagement
    {
        /// <summary>
        /// One server a local link type of the document (cloud links are not the links dialog's).
        /// </summary>
        public static List<NavisworksServer> GetListOfServers(Document document)
        {
            return ExternalDataTypeManager.GetExternalDataTypes(document, BIM360ExternalDataTypeServer.Id)
                .Where(pair => pair.Value.GetProperty(BIM360ExternalDataTypeServer.LinkProperties.PathType.ToString()) != "Cloud")
                .Select(pair => new NavisworksServer(document, pair.Key))
                .ToList();
        }

        /// <summary>
        /// The server of the link whose saved path is this one; null when none is.
        /// </summary>
        public static NavisworksServer FindServer(Document document, string savedPath)
        {
            return GetListOfServers(document).FirstOrDefault(server => PathUtilities.AreThosePathsEquivalent(document, server.SavedPath, savedPath));
        }
    }
}
