using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.CoordinationModelDB
{
    /// <summary>
    /// The links dialog's changes to a document's local coordination model links, each in a transaction of its own.
    /// </summary>
    public static class CoordinationModelDBManagement
    {
        /// <summary>
        /// Links the row's file and places its first instance; false (and no server) when it is not a file that can be linked.
        /// </summary>
        public static bool CreateServer(Document document, INavisworksLinkStatus link, out NavisworksServer server)
        {
            server = null;
            ExternalDataType data = BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer().GetNewExternalDataType(document, link.SavedPath, null, null);
            if (data == null)
            {
                return false;
            }
            if (link.Positioning != NavisworksLinkPositionType.Auto_Shared_Coordinates)
            {
                data.SetInitialTransform(Transform.Identity);
            }
            // The new link type, then its first instance (data already linked gets one more instance).
            ElementId id = Run(document, "Create coordination model link", () =>
            {
                ElementId linkTypeId = ExternalDataTypeManager.AddLink(document, data);
                ExternalDataTypeManager.AddLink(document, data);
                return linkTypeId;
            });
            server = NavisworksServerManagement.GetServer(document, id);
            server.Link = link;
            return !server.IsUnloaded;
        }

        /// <summary>
        /// Reloads the link of the saved path, from another file when one is given; false when there is no such link.
        /// </summary>
        public static bool ReloadServer(Document document, string savedPath, out NavisworksServer server, string newSavedPath = null, string newAbsolutePath = null)
        {
            server = NavisworksServerManagement.FindServer(document, savedPath);
            if (server == null)
            {
                return false;
            }
            NavisworksServer found = server;
            Run(document, "Reload coordination model link", () =>
            {
                if (!string.IsNullOrEmpty(newSavedPath))
                {
                    ExternalDataType data = found.Data;
                    data.DataSource = newSavedPath;
                    data.SetProperty(BIM360ExternalDataTypeServer.LinkProperties.FileSize.ToString(), Utilities.GetFormattedFileSize(newAbsolutePath ?? newSavedPath));
                    ExternalDataTypeManager.UpdateExternalDataTypeForLink(document, found.LinkTypeId, data);
                }
                ExternalDataTypeManager.ReloadLink(document, found.LinkTypeId, !string.IsNullOrEmpty(newSavedPath));
                return found.LinkTypeId;
            });
            return !server.IsUnloaded;
        }

        public static bool UnloadServer(Document document, string savedPath)
        {
            NavisworksServer server = NavisworksServerManagement.FindServer(document, savedPath);
            if (server == null || server.IsUnloaded)
            {
                return false;
            }
            Run(document, "Unload coordination model link", () => { ExternalDataTypeManager.UnloadLink(document, server.LinkTypeId); return server.LinkTypeId; });
            return true;
        }

        /// <summary>
        /// Places an instance of the link of the saved path, at the shared coordinates or origin to origin.
        /// </summary>
        public static bool CreateInstanceForServer(Document document, string savedPath, NavisworksLinkPositionType positioning)
        {
            NavisworksServer server = NavisworksServerManagement.FindServer(document, savedPath);
            if (server == null || server.IsUnloaded)
            {
                return false;
            }
            ExternalDataType data = server.Data;
            data.SetInitialTransform(positioning == NavisworksLinkPositionType.Auto_Shared_Coordinates
                ? BIM360ExternalDataTypeServer.GetProjectPositionTransform(document) : Transform.Identity);
            Run(document, "Place coordination model instance", () => ExternalDataTypeManager.AddLink(document, data));
            return true;
        }

        /// <summary>
        /// Removes the links that the dialog's rows no longer name.
        /// </summary>
        public static void ApplyDialogChanges(Document document, IEnumerable<INavisworksLinkStatus> links)
        {
            var kept = links.ToList();
            var removed = NavisworksServerManagement.GetListOfServers(document)
                .Where(server => !kept.Any(link => PathUtilities.AreThosePathsEquivalent(document, link.SavedPath, server.SavedPath)))
                .ToList();
            if (removed.Count == 0)
            {
                return;
            }
            Run(document, "Remove coordination model links", () =>
            {
                removed.ForEach(server => ExternalDataTypeManager.RemoveLinkType(document, server.LinkTypeId));
                return ElementId.InvalidElementId;
            });
        }

        private static ElementId Run(Document document, string name, System.Func<ElementId> change)
        {
            using (var transaction = new Transaction(document, name))
            {
                transaction.Start();
                ElementId id = change();
                transaction.Commit();
                return id;
            }
        }
    }
}
