using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalData;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.UI.Enums;
using Autodesk.CoordinationModelDB.ForgeUtils;
using LightboxCore.DM;
using LightboxCoreImpl;
using ExternalServices = Autodesk.Revit.DB.ExternalService.ExternalServices;

namespace Autodesk.CoordinationModelDB
{
    /// <summary>
    /// The server of coordination model links: the link types whose data (a local model file or a
    /// cloud model view) it describes, their state, and the properties they keep.
    /// The link's own geometry (its objects, their parameters, picking and drawing) comes from the viewer engine, which
    /// this program does not hold: a link here has no objects, and asks for them find none.
    /// </summary>
    public class BIM360ExternalDataTypeServer : IExternalDataTypeServer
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
            ModelDescription,
            ModelViewDescription,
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

        /// <summary>
        /// The nearest corner of the element's box and, for the box's edges in the view's plane, their ends; each edge's ends
        /// go in as one pair of segment points.
        /// </summary>
        public void AddObjectSnaps(Document doc, View view, ElementId handleInstanceId, XYZ point, ref List<XYZ> segmentPoints, ref List<XYZ> snapPoints)
        {
            BoundingBoxXYZ box = doc.GetElement(handleInstanceId)?.get_BoundingBox(view);
            if (box == null)
            {
                return;
            }
            var corners = new[] { new XYZ(box.Min.X, box.Min.Y, 0), new XYZ(box.Max.X, box.Min.Y, 0), new XYZ(box.Max.X, box.Max.Y, 0), new XYZ(box.Min.X, box.Max.Y, 0) };
            for (int i = 0; i < corners.Length; i++)
            {
                segmentPoints.Add(corners[i]);
                segmentPoints.Add(corners[(i + 1) % corners.Length]);
            }
            var flat = new XYZ(point.X, point.Y, 0);
            snapPoints.Add(corners.OrderBy(c => c.DistanceTo(flat)).First());
        }

        /// <summary>
        /// A point of a mirrored instance taken back into the link's own, unmirrored coordinates; false for an instance that is
        /// not mirrored.
        /// </summary>
        public bool AdjustLocalPointForMirroring(Document doc, View view, ElementId handleInstanceId, XYZ inPoint, ref XYZ adjustedPoint)
        {
            ExternalDataType data = ExternalDataTypeManager.GetExternalDataType(doc, handleInstanceId);
            Transform transform = data?.GetInitialTransform();
            if (transform == null || !transform.HasReflection)
            {
                return false;
            }
            adjustedPoint = transform.Inverse.OfPoint(inPoint);
            return true;
        }

        bool IExternalDataTypeServer.AdjustLocalPointForMirroring(Document doc, View view, ElementId handleInstanceId, XYZ inPoint, out XYZ adjustedPoint)
        {
            adjustedPoint = inPoint;
            return AdjustLocalPointForMirroring(doc, view, handleInstanceId, inPoint, ref adjustedPoint);
        }

        #region Changes between versions
        /// <summary>
        /// The change library's side of the links, told when a link's data is reloaded.
        /// </summary>
        public ILightboxProxy LightboxProxy { get; set; }

        /// <summary>
        /// The objects of the cloud model views, by version.
        /// </summary>
        public ModelViewObjects ModelViewObjects { get; } = new ModelViewObjects();

        // The viewer ids of the links' objects, by data source, version label (empty for the version the changes were
        // asked against) and outside id.
        private readonly Dictionary<string, Dictionary<string, Dictionary<string, ulong>>> m_lmvIds = new Dictionary<string, Dictionary<string, Dictionary<string, ulong>>>();
        // Mappings collected while the changes between versions are worked out (off the host's thread), taken on idle.
        private readonly List<(string DataSource, Dictionary<string, ulong> Changed, string PrevVersionLabel, Dictionary<string, ulong> Deleted)> m_collectedIdsMappings = new List<(string, Dictionary<string, ulong>, string, Dictionary<string, ulong>)>();
        // The local folders of downloaded model view versions, by item and version label; those not yet drawn.
        private readonly Dictionary<(string ItemId, string VersionLabel), string> m_localModelViewVersions = new Dictionary<(string, string), string>();
        private readonly HashSet<(string ItemId, string VersionLabel)> m_localModelViewVersionsToDraw = new HashSet<(string, string)>();
        // The objects drawn in override colours, by link instance.
        private readonly Dictionary<ElementId, (HashSet<ulong> LmvIds, GraphicsData Graphics, string VersionLabel)> m_colorOverrides = new Dictionary<ElementId, (HashSet<ulong>, GraphicsData, string)>();

        /// <summary>
        /// All the versions of a cloud model, as the data-management service lists them.
        /// </summary>
        public static QueryResult GetAllVersionsForCloudCoordinationModel(string projectId, string itemId, ref List<BIMVersion> versions)
        {
            if (!Authenticator.IsLoginValid())
            {
                return QueryResult.Unauthorized;
            }
            try
            {
                IDMApiProxy dmProxy = new DMApiProxy(ForgeAddresses.Environment, Authenticator.GetToken);
                var reply = System.Threading.Tasks.Task.Run(() => dmProxy.GetItemVersionsAsync(projectId, itemId)).Result;
                if (reply?.Data == null)
                {
                    return QueryResult.NotFound;
                }
                versions = BIMVersion.GetItems(reply.Data);
                return QueryResult.Succeeded;
            }
            catch (AggregateException)
            {
                return QueryResult.Undefined;
            }
        }

        /// <summary>
        /// Keeps the viewer ids of the objects changed between two versions of a link (added and modified ones in the
        /// newer version, deleted ones in the previous version), to be taken when the host is idle.
        /// </summary>
        public void CollectChangedObjectsIdsMapping(string dataSource, Dictionary<string, ulong> changedLmvIds, string prevVersionLabel, Dictionary<string, ulong> deletedLmvIds)
        {
            lock (m_collectedIdsMappings)
            {
                m_collectedIdsMappings.Add((dataSource, changedLmvIds, prevVersionLabel, deletedLmvIds));
            }
        }

        /// <summary>
        /// Takes the collected viewer ids into the links' look-ups; true when there were any.
        /// </summary>
        public bool ProcessCollectedChangedObjectsIdsMapping()
        {
            List<(string DataSource, Dictionary<string, ulong> Changed, string PrevVersionLabel, Dictionary<string, ulong> Deleted)> collected;
            lock (m_collectedIdsMappings)
            {
                collected = m_collectedIdsMappings.ToList();
                m_collectedIdsMappings.Clear();
            }
            foreach (var mapping in collected)
            {
                if (!m_lmvIds.TryGetValue(mapping.DataSource, out var byVersion))
                {
                    m_lmvIds[mapping.DataSource] = byVersion = new Dictionary<string, Dictionary<string, ulong>>();
                }
                AddLmvIds(byVersion, string.Empty, mapping.Changed);
                AddLmvIds(byVersion, mapping.PrevVersionLabel ?? string.Empty, mapping.Deleted);
            }
            return collected.Count > 0;
        }

        private static void AddLmvIds(Dictionary<string, Dictionary<string, ulong>> byVersion, string versionLabel, Dictionary<string, ulong> lmvIds)
        {
            if (!byVersion.TryGetValue(versionLabel, out var ids))
            {
                byVersion[versionLabel] = ids = new Dictionary<string, ulong>();
            }
            foreach (var pair in lmvIds ?? new Dictionary<string, ulong>())
            {
                ids[pair.Key] = pair.Value;
            }
        }

        /// <summary>
        /// The viewer ids of a link's objects, by outside id, in the version with the given label (null: the version
        /// the changes were asked against); objects whose ids are not known are left out.
        /// </summary>
        public Dictionary<string, ulong> FindLmvIds(ExternalDataType data, IEnumerable<string> externalIds, string versionLabel = null)
        {
            var found = new Dictionary<string, ulong>();
            if (data != null && externalIds != null && m_lmvIds.TryGetValue(data.DataSource, out var byVersion)
                && byVersion.TryGetValue(versionLabel ?? string.Empty, out var ids))
            {
                foreach (var externalId in externalIds)
                {
                    if (ids.TryGetValue(externalId, out var lmvId))
                    {
                        found[externalId] = lmvId;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// The local folder of a model view version downloaded before; null when there is none.
        /// </summary>
        public string GetLocalPathToModelViewVersionFromCache(string itemId, string versionLabel)
        {
            lock (m_localModelViewVersions)
            {
                return m_localModelViewVersions.TryGetValue((itemId, versionLabel), out var path) && Directory.Exists(path) ? path : null;
            }
        }

        /// <summary>
        /// Keeps the local folder a model view version was downloaded to (under the session's folder), to be drawn.
        /// </summary>
        public void AddLocalPathToModelViewVersionInCache(string itemId, string versionLabel, string localPath, string sessionFolder)
        {
            if (!Path.GetFullPath(localPath).StartsWith(Path.GetFullPath(sessionFolder), StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            lock (m_localModelViewVersions)
            {
                m_localModelViewVersions[(itemId, versionLabel)] = localPath;
                m_localModelViewVersionsToDraw.Add((itemId, versionLabel));
            }
        }

        /// <summary>
        /// Makes the drawings of the model view versions downloaded since the last call, so their objects (deleted in
        /// later versions) can be shown; true when there were any.
        /// </summary>
        public bool CreateOrUpdateDrawingsForLocalSvfFiles()
        {
            lock (m_localModelViewVersions)
            {
                var drawn = m_localModelViewVersionsToDraw.Where(key => Directory.Exists(m_localModelViewVersions[key])).ToList();
                foreach (var key in drawn)
                {
                    m_localModelViewVersionsToDraw.Remove(key);
                    CoordinationModelDBApplication.WriteJournalComment($"Coordination model: drawing of {key.ItemId} version {key.VersionLabel} from {m_localModelViewVersions[key]}");
                }
                return drawn.Count > 0;
            }
        }

        /// <summary>
        /// Draws the given objects of a link instance (by viewer id, from the version with the given label, null for the
        /// current one) in the override colour, its other objects in the default colour; false when there are none.
        /// </summary>
        public bool OverrideGraphicsColor(Document doc, View view, ExternalDataType data, ElementId handleInstanceId, HashSet<ulong> lmvIds, GraphicsData graphicsData, string versionLabel)
        {
            if (data == null || lmvIds == null || lmvIds.Count == 0)
            {
                return false;
            }
            m_colorOverrides[handleInstanceId] = (new HashSet<ulong>(lmvIds), graphicsData, versionLabel);
            CoordinationModelDBApplication.WriteJournalComment($"Coordination model: objects {string.Join(", ", lmvIds)} of instance {handleInstanceId} drawn in the override colour");
            return true;
        }

        /// <summary>
        /// Draws a link instance's objects in their own colours again; false when none were overridden.
        /// </summary>
        public bool ResetGraphicsColorOverride(Document doc, View view, ExternalDataType data, ElementId handleInstanceId)
        {
            return m_colorOverrides.Remove(handleInstanceId);
        }

        #endregion

        #region IExternalServer
        public Guid GetServerId() { return Id; }
        public ExternalServiceId GetServiceId() { return ExternalServices.BuiltInExternalServices.ExternalDataTypeService; }
        public string GetName() { return Properties.Resources.String_ExternalDataTypeServerName; }
        public string GetVendorId() { return "Autodesk"; }
        public string GetDescription() { return "Coordination model links: local model files and cloud model views"; }
        #endregion

        #region IExternalDataTypeServer
        /// <summary>
        /// The columns of the links table, in order: each a property of the link types, with its header.
        /// </summary>
        public IList<ExternalDataPropertyInfo> GetTypePropertiesNames()
        {
            return new List<ExternalDataPropertyInfo>
            {
                new ExternalDataPropertyInfo(LinkProperties.FileName.ToString(), Properties.Resources.String_ExternalDataModelNameColumnHeader),
                new ExternalDataPropertyInfo(LinkProperties.ViewName.ToString(), Properties.Resources.String_ExternalDataViewNameColumnHeader),
                new ExternalDataPropertyInfo(LinkProperties.Status.ToString(), Properties.Resources.String_ExternalDataStatusColumnHeader),
                new ExternalDataPropertyInfo(LinkProperties.Version.ToString(), Properties.Resources.String_ExternalDataVersionColumnHeader),
                new ExternalDataPropertyInfo(LinkProperties.FileSize.ToString(), Properties.Resources.String_ExternalDataSizeColumnHeader),
                new ExternalDataPropertyInfo(LinkProperties.InstancesCount.ToString(), Properties.Resources.String_ExternalDataCountColumnHeader),
                new ExternalDataPropertyInfo(LinkProperties.PathType.ToString(), Properties.Resources.String_ExternalDataPathTypeColumnHeader),
                new ExternalDataPropertyInfo(LinkProperties.Path.ToString(), Properties.Resources.String_ExternalDataPathColumnHeader),
            };
        }

        public ExternalDataType GetNewExternalDataType(Document doc, string filePath, CoordinationModelLinkOptions linkOptions, Transform initialTrf)
        {
            ExternalDataType data = CreateExternalDataInstanceFromDataSource(doc, Id, CreateViewData(doc, filePath));
            if (data != null && initialTrf != null)
            {
                data.SetInitialTransform(initialTrf);
            }
            return data;
        }

        public ExternalDataType GetNewExternalDataType(Document doc, string accountId, string projectId, string fileId, string viewName, CoordinationModelLinkOptions linkOptions, Transform initialTrf, out string exceptionMessage)
        {
            exceptionMessage = string.Empty;
            try
            {
                ViewData viewData = ForgeUtils.Utils.ExtractViewData(accountId, projectId, fileId, viewName);
                if (viewData != null)
                {
                    viewData.PathType = "Cloud";
                }
                ExternalDataType data = CreateExternalDataInstanceFromDataSource(doc, Id, viewData);
                if (data != null && initialTrf != null)
                {
                    data.SetInitialTransform(initialTrf);
                }
                return data;
            }
            catch (Exception e)
            {
                exceptionMessage = e.Message;
                return null;
            }
        }

        /// <summary>
        /// The user chooses the model through the UI proxy; null without one, or when nothing is chosen.
        /// </summary>
        public ExternalDataType GetNewExternalDataType(Document doc, bool isLocal, ExternalDataType curData)
        {
            return UIProxy?.GetNewExternalDataType(doc, Id, isLocal, curData);
        }

        public void DataRemoved(Document doc, ExternalDataType data)
        {
            m_missingCloudLinks.Remove(data.DataSource);
        }

        public void Draw(Document doc, View view, DisplayStyle displayStyle, ExternalDataType data, ElementId handleInstanceId)
        {
            CoordinationModelDBApplication.WriteJournalComment($"Coordination model: draw {data.GetProperty(LinkProperties.Name.ToString())} instance {handleInstanceId}");
        }

        /// <summary>
        /// The box around the link's placed instances; null when none has a box.
        /// </summary>
        public Outline GetOutline(Document doc, View view, ExternalDataType data)
        {
            Outline outline = null;
            foreach (ElementId id in ExternalDataTypeManager.GetInstancesOfExternalDataType(doc, data))
            {
                BoundingBoxXYZ box = doc.GetElement(id)?.get_BoundingBox(view);
                if (box == null)
                {
                    continue;
                }
                if (outline == null)
                {
                    outline = new Outline(box.Min, box.Max);
                }
                else
                {
                    outline.AddPoint(box.Min);
                    outline.AddPoint(box.Max);
                }
            }
            return outline;
        }

        /// <summary>
        /// A local link's data again when its file's size changed since it was linked, a cloud link's at the cloud model's
        /// newest version (its label) when that is another; null when it is unchanged or the versions can't be read.
        /// </summary>
        public ExternalDataType GetLatestExternalData(ElementId handleTypeId, ExternalDataType data)
        {
            var cloud = data.GetProperty(LinkProperties.PathType.ToString()) == "Cloud";
            var property = (cloud ? LinkProperties.Version : LinkProperties.FileSize).ToString();
            List<BIMVersion> versions = null;
            var value = !cloud ? Utilities.GetFormattedFileSize(PathUtilities.MakeAbsolutePathFromDocument(ExternalDataTypeManagerDocument, data.DataSource))
                : GetAllVersionsForCloudCoordinationModel(ExternalDataTypeUtils.GetProjectId(data), ExternalDataTypeUtils.GetItemId(data), ref versions) == QueryResult.Succeeded
                    ? versions.OrderBy(v => v.VersionNumber).LastOrDefault()?.DisplayVersion.ToString() : null;
            if (value == null || value == data.GetProperty(property))
            {
                return null;
            }
            var latest = new ExternalDataType(data.Id, data.ServerId, data.GetPropertiesInformation());
            latest.SetProperty(property, value);
            latest.SetInitialTransform(data.GetInitialTransform());
            return latest;
        }

        public void RequestUpdateToLatestExternalData(Document doc, ElementId handleTypeId, ExternalDataType data)
        {
            UpdateToLatestExternalData(doc, handleTypeId, data);
        }

        public bool UpdateToLatestExternalData(Document doc, ElementId handleTypeId, ExternalDataType data)
        {
            ExternalDataTypeManagerDocument = doc;
            ExternalDataType latest = GetLatestExternalData(handleTypeId, data);
            if (latest == null)
            {
                return false;
            }
            ExternalDataTypeManager.UpdateExternalDataTypeForLink(doc, handleTypeId, latest);
            return true;
        }

        /// <summary>
        /// The document whose links the server answers for, when the host's call names none.
        /// </summary>
        private Document ExternalDataTypeManagerDocument { get; set; }

        public void DataUnloaded(Document doc, ElementId handleTypeId, ExternalDataType data)
        {
            CoordinationModelDBApplication.WriteJournalComment($"Coordination model: unloaded {data.DataSource}");
        }

        public void DataReloaded(Document doc, ElementId handleTypeId, ExternalDataType curData, ExternalDataType newData)
        {
            m_missingCloudLinks.Remove(curData.DataSource);
            LightboxProxy?.ExternalDataReloaded(doc, handleTypeId, curData, newData);
        }

        public IList<int> PickPoint(Document doc, View view, ExternalDataType data, ElementId handleInstanceId, int xCoord, int yCoord, double pickEps)
        {
            return new List<int>();
        }

        public IList<int> PickBox(Document doc, View view, ExternalDataType data, ElementId handleInstanceId, int xCoordMin, int yCoordMin, int xCoordMax, int yCoordMax)
        {
            return new List<int>();
        }

        public bool OverrideGraphicsColor(Document doc, View view, ExternalDataType data, ElementId handleInstanceId, IList<int> objectIds, Color color)
        {
            return false;
        }

        /// <summary>
        /// The link type's own properties, each by its name.
        /// </summary>
        public IList<ExternalDataPropertyInfo> GetAllParameters(ExternalDataType data)
        {
            return data.GetPropertiesInformation().Keys.Select(key => new ExternalDataPropertyInfo(key, key)).ToList();
        }

        public bool ResetGraphicsColorOverride(Document doc, View view, ExternalDataType data, ElementId handleInstanceId, IList<int> objectIds)
        {
            return false;
        }

        public bool Selected(bool selected, Document doc, ExternalDataType data, ElementId handleInstanceId, IList<int> objectIds)
        {
            return false;
        }

        public bool Preselected(bool preselected, Document doc, View view, ExternalDataType data, ElementId handleInstanceId, int objectId)
        {
            return false;
        }

        public IList<ExternalDataPropertyInfo> GetObjectParameters(ExternalDataType data, int objectKey)
        {
            return new List<ExternalDataPropertyInfo>();
        }

        public string GetParameterValue(ExternalDataType data, int objectKey, string paramCategory, string paramInternalName)
        {
            return string.Empty;
        }

        public string GetExternalObjectId(ExternalDataType data, int objectKey)
        {
            return string.Empty;
        }

        public string GetExternalObjectOriginalId(ExternalDataType data, int objectKey)
        {
            return string.Empty;
        }

        public int GetObjectKey(ExternalDataType data, string externalObjectId)
        {
            return -1;
        }

        /// <summary>
        /// Takes the state of the opened document's links, so the cloud links missing while signed out are known.
        /// </summary>
        public void UpdateOnDocumentOpened(Document doc)
        {
            ExternalDataTypeManagerDocument = doc;
            foreach (var pair in ExternalDataTypeManager.GetExternalDataTypes(doc, Id))
            {
                GetStatus(doc, pair.Key, pair.Value);
            }
        }

        public ExternalDataType CreateExternalDataTypeFromSourceId(Document doc, string sourceId)
        {
            return GetNewExternalDataType(doc, sourceId, null, null);
        }

        public string GetObjectCategory(ExternalDataType data, int objectKey)
        {
            return string.Empty;
        }

        public string GetTopicId()
        {
            return string.Empty;
        }
        #endregion
    }
}