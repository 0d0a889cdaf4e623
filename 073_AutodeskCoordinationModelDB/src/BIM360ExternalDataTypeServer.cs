using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.CoordinationModelDB
{
    /// <summary>
    /// The server of coordination model links: the link types whose data (a local model file or a
    /// cloud model view) it describes, their state, and the properties they keep.
    /// </summary>
    public class BIM360ExternalDataTypeServer
    {
        public static readonly Guid Id = new Guid("4ba88162-e72e-4901-b446-1e25081ad74a");

        /// <summary>
        /// The names of the properties a link type keeps.
        /// </summary>
        public enum LinkProperties
        {
            Name,
            FileName,
            ModelName,
            Version,
            Path,
            PathName,
            PathType,
            ServerId,
            ProjectId,
            ProjectName,
            ProjectRegion,
            ItemId,
            ViewName,
            CentralModelName,
            CentralModelVersion,
            FileSize,
            Status,
            InstancesCount,
            Cloud,
        }

        private static BIM360ExternalDataTypeServer s_server = null;
        private ISet<ElementId> m_selectedElementIds = new HashSet<ElementId>();
        private readonly HashSet<string> m_missingCloudLinks = new HashSet<string>();

        /// <summary>
        /// Chooses the model of a new link; set by the UI part once the application is initialized.
        /// </summary>
        public static IBIM360ModelBrowserUIProxy UIProxy { get; set; }

        public static BIM360ExternalDataTypeServer GetBIM360ExternalDataTypeServer()
        {
            if (s_server == null)
            {
                s_server = new BIM360ExternalDataTypeServer();
            }
            return s_server;
        }

        /// <summary>
        /// Loaded while the link is loaded; an unloaded local link whose file is gone is missing, and
        /// an unloaded cloud link is missing while the user is not signed in.
        /// </summary>
        public ExternalDataTypeStatus GetStatus(Document doc, ElementId handleTypeId, ExternalDataType data)
        {
            if (data == null)
            {
                return ExternalDataTypeStatus.None;
            }
            if (IsLinkLoaded(doc, handleTypeId))
            {
                return ExternalDataTypeStatus.Loaded;
            }
            if (data.GetProperty(LinkProperties.PathType.ToString()) == "Cloud")
            {
                if (!Authenticator.IsLoginValid())
                {
                    m_missingCloudLinks.Add(data.DataSource);
                    return ExternalDataTypeStatus.Missing;
                }
                return ExternalDataTypeStatus.Unloaded;
            }
            var path = PathUtilities.MakeAbsolutePathFromDocument(doc, data.DataSource);
            return !string.IsNullOrEmpty(path) && File.Exists(path) ? ExternalDataTypeStatus.Unloaded : ExternalDataTypeStatus.Missing;
        }

        public static bool IsLinkLoaded(Document doc, ElementId handleTypeId)
        {
            return ExternalDataTypeManager.IsLinkLoaded(doc, handleTypeId);
        }

        /// <summary>
        /// The data sources of the cloud links found missing because the user was not signed in.
        /// </summary>
        public IList<string> GetMissingCloudLinks()
        {
            return m_missingCloudLinks.ToList();
        }

        /// <summary>
        /// A missing cloud link can be reloaded once the user is signed in; it is then no longer
        /// missing.
        /// </summary>
        public bool ForceReloadCloudLink(string dataSource)
        {
            if (!m_missingCloudLinks.Contains(dataSource) || !Authenticator.IsLoginValid())
            {
                return false;
            }
            m_missingCloudLinks.Remove(dataSource);
            return true;
        }

        public void CacheSelectedRevitElementIds(ISet<ElementId> elementIds)
        {
            m_selectedElementIds = new HashSet<ElementId>(elementIds);
        }

        public ISet<ElementId> GetCachedSelectedRevitElementIds()
        {
            return m_selectedElementIds;
        }

        /// <summary>
        /// The transform from the project's internal origin to its shared coordinates.
        /// </summary>
        public static Transform GetProjectPositionTransform(Document document)
        {
            return document.ActiveProjectLocation.GetTotalTransform();
        }

        /// <summary>
        /// "name (version)" when the link has a version, else the name alone.
        /// </summary>
        public static string GetLinkModelNameDisplayString(string name, string version)
        {
            return string.IsNullOrEmpty(version) ? name : $"{name} ({version})";
        }

        /// <summary>
        /// Snap points come from the link's own picking only under this debug mode; else from the
        /// shapes of its instances.
        /// </summary>
        public static bool UseNWCEPickForSnapPoints()
        {
            return Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("CoordinationModel_NWCEPickForSnapPoints");
        }

        /// <summary>
        /// The view data of a local model file: its name, size and path, kept relative when the path
        /// given is relative to the document.
        /// </summary>
        public static ViewData CreateViewData(Document doc, string path)
        {
            var viewData = new ViewData();
            var absolutePath = PathUtilities.MakeAbsolutePathFromDocument(doc, path);
            viewData.ModelName = Path.GetFileName(path);
            viewData.DataSource = path;
            viewData.FolderChain = path;
            viewData.PathType = PathUtilities.IsPathRooted(path) ? "Absolute" : "Relative";
            viewData.Size = Utilities.GetFormattedFileSize(absolutePath);
            viewData.Positioning = (int)NavisworksLinkPositionType.Auto_Shared_Coordinates;
            return viewData;
        }

        /// <summary>
        /// A new link type's data from the chosen model; null when none was chosen.
        /// </summary>
        public static ExternalDataType CreateExternalDataInstanceFromDataSource(Document doc, Guid serverId, ViewData viewData)
        {
            if (viewData == null || string.IsNullOrEmpty(viewData.DataSource))
            {
                return null;
            }
            var name = string.IsNullOrEmpty(viewData.ViewName) ? viewData.ModelName : viewData.ModelName + " - " + viewData.ViewName;
            var properties = new Dictionary<string, string>
            {
                [LinkProperties.Name.ToString()] = name,
                [LinkProperties.FileName.ToString()] = viewData.ModelName,
                [LinkProperties.ModelName.ToString()] = viewData.ModelName,
                [LinkProperties.ViewName.ToString()] = viewData.ViewName,
                [LinkProperties.Version.ToString()] = viewData.DisplayVersion,
                [LinkProperties.Path.ToString()] = viewData.FolderChain,
                [LinkProperties.PathName.ToString()] = viewData.FolderChain,
                [LinkProperties.PathType.ToString()] = viewData.PathType,
                [LinkProperties.ServerId.ToString()] = viewData.PathType == "Cloud" ? viewData.FolderChain : viewData.DataSource,
                [LinkProperties.ProjectId.ToString()] = viewData.ProjectId,
                [LinkProperties.ProjectRegion.ToString()] = viewData.ProjectRegion,
                [LinkProperties.ItemId.ToString()] = viewData.ItemId,
                [LinkProperties.FileSize.ToString()] = viewData.Size,
            };
            var data = new ExternalDataType(Guid.NewGuid(), serverId, properties);
            data.DataSource = viewData.DataSource;
            if (viewData.Positioning == (int)NavisworksLinkPositionType.Auto_Shared_Coordinates)
            {
                data.SetInitialTransform(GetProjectPositionTransform(doc));
            }
            return data;
        }
    }
}
