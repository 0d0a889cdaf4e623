using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;

namespace Autodesk.CoordinationModelDB
{
    /// <summary>
    /// The local coordination model links of a document.
    /// </summary>
    public static class NavisworksServerManagement
    {
        // One server a link type of a document, so that the row a server was handed stays its row.
        private static readonly ConditionalWeakTable<Document, Dictionary<ElementId, NavisworksServer>> s_servers = new ConditionalWeakTable<Document, Dictionary<ElementId, NavisworksServer>>();

        /// <summary>
        /// The server of the document's link type, the same one each time.
        /// </summary>
        public static NavisworksServer GetServer(Document document, ElementId linkTypeId)
        {
            var servers = s_servers.GetOrCreateValue(document);
            if (!servers.TryGetValue(linkTypeId, out var server))
            {
                servers[linkTypeId] = server = new NavisworksServer(document, linkTypeId);
            }
            return server;
        }

        /// <summary>
        /// One server a local link type of the document (cloud links are not the links dialog's).
        /// </summary>
        public static List<NavisworksServer> GetListOfServers(Document document)
        {
            return ExternalDataTypeManager.GetExternalDataTypes(document, BIM360ExternalDataTypeServer.Id)
                .Where(pair => pair.Value.GetProperty(BIM360ExternalDataTypeServer.LinkProperties.PathType.ToString()) != "Cloud")
                .Select(pair => GetServer(document, pair.Key))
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
