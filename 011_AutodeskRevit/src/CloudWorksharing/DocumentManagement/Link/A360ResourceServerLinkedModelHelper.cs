/*
 * Connects linked Revit models stored in cloud projects to Revit's external resource framework. It
 * lists folders and models for the link browser, builds and checks reference maps, turns a
 * reference into a user-visible path, and loads a link by making sure a locally cached copy
 * matches its central model. The reference map is a string dictionary. It always holds region,
 * project GUID and model GUID, and holds a data management project id and item URN as an optional
 * pair. CreateReferenceInformation writes the map, and LoadResource, GetInSessionPath and
 * IsResourceWellFormed read it. Browsing moves from root to project to folder. The root request
 * stores the hub-extended path in _hubIdAsPath, and later project and folder requests prefix it,
 * so the root request has to come first. Browsing and reference creation need a current document
 * open on the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Collaborate.Entities;
using Autodesk.Revit.DB.Collaborate;
using DataStorageClient.Exceptions;
using System.IO;
using Autodesk.Extensions;
using Autodesk.Gateway.Client.Entities.Generic;

namespace Autodesk.Revit.CloudWorksharing.DocumentManagement.Link
{
    /// <summary>
    /// Handles only the Revit link resource type. Every load and browse request reaches cloud data
    /// through the shared resource manager, the navigation helper and the management client.
    /// </summary>
    internal class A360ResourceServerLinkedModelHelper : IA360ResourceServerHelper
    {
        /// <summary>
        /// Keys of the reference map. IsResourceWellFormed requires the first three, and
        /// CreateReferenceInformation writes the last two only together, when both a project id and
        /// an item URN are present.
        /// </summary>
        private const string LinkedRegionKey = "LinkedModelRegion";
        private const string LinkedProjectIdKey = "LinkedModelProjectId";
        private const string LinkedModelIdKey = "LinkedModelModelId";
        private const string ForgeDmProjectId = "ForgeDmProjectId";
        private const string ForgeDmItemUrn = "ForgeDmItemUrn";
        /// <summary>
        /// Supplies the host document and the server id stamped into references built by
        /// GetExternalResourceReferenceFromModelPath.
        /// </summary>
        private A360ResourceServer _server;

        private Document CurrentDocument
        {
            get
            {
                // Yields null when no server was given. Callers other than LoadResource
                // dereference the result directly, so they need a server with an open document.
                return (_server == null) ? null : _server.CurrentDocument;
            }
        }
        // Helper to navigate A360 folder structure
        private readonly CloudResourceNavigationHelper _resourceNavigationHelper;
        private readonly CloudResourceManager _cloudResourceManager;
        private readonly ISynchronousManagementClientAccess _synchronousManagementClientAccess;
        
        /// <summary>
        /// The icon path is computed once, on first use, as A360Project.ico beside this assembly.
        /// The false argument gives the Lazy no thread-safety guarantee. AddProjectToBrowseData
        /// uses it for the host project folder.
        /// </summary>
        System.Lazy<string> projectIconPath =
            new System.Lazy<string>(() =>
               {
                   String dllPath = Path.GetDirectoryName(typeof(A360ResourceServerLinkedModelHelper).Assembly.Location);
                   return Path.Combine(dllPath, "A360Project.ico");
               }, false);

        System.Lazy<string> hubIconPath =
            new System.Lazy<string>(() =>
                {
                    String dllPath = Path.GetDirectoryName(typeof(A360ResourceServerLinkedModelHelper).Assembly.Location);
                    return Path.Combine(dllPath, "Hub.ico");
                }, false);

        /// <summary>
        /// Holds the root folder path with the host hub id appended. It is set on a Root browse
        /// request and prefixed to the path of every later Project or Folder request. Until a Root
        /// request runs it is null, and concatenation treats that as empty.
        /// </summary>
        private string _hubIdAsPath;

        public A360ResourceServerLinkedModelHelper(
            A360ResourceServer server,
            CloudResourceManager cloudResourceManager,
            ISynchronousManagementClientAccess synchronousManagementClientAccess)
        {
            _server = server;
            _cloudResourceManager = cloudResourceManager;
            _synchronousManagementClientAccess = synchronousManagementClientAccess;
            // The navigation helper is built here from the same resource manager and management
            // client, so its lifetime follows SetUp and TearDown below.
            _resourceNavigationHelper = new CloudResourceNavigationHelper(cloudResourceManager, synchronousManagementClientAccess, true);
        }

        public void SetUp()
        {
            if (_resourceNavigationHelper != null)
            {
                _resourceNavigationHelper.SetUp();
            }
        }

        public void TearDown()
        {
            if (_resourceNavigationHelper != null)
            {
                _resourceNavigationHelper.TearDown();
            }
        }
        /// <summary>
        /// The region and both GUIDs are read before the try block, so a missing key fails without
        /// journaling or setting a status. The method then reports the version, rejects links from
        /// a project other than the host's, prepares the local cache entry, refreshes the cached
        /// file from the central model, and sets the link data path and the load status.
        /// </summary>
        public void LoadResource(
            Guid loadRequestId,
            ExternalResourceType resourceType,
            ExternalResourceReference desiredResource,
            ExternalResourceLoadContext loadContext,
            ExternalResourceLoadContent loadResults)
        {
            IDictionary<string, string> refInfo = desiredResource.GetReferenceInformation();
            String region = refInfo[LinkedRegionKey];
            Guid projectGuid = A360ResourceServerUtil.ExtractGuid(refInfo, LinkedProjectIdKey);
            Guid modelGuid = A360ResourceServerUtil.ExtractGuid(refInfo, LinkedModelIdKey);
            try
            {
                // Any other content type is marked FailedToLoad and the method returns without
                // throwing.
                LinkLoadContent linkLoadContent = loadResults as LinkLoadContent;
                if (linkLoadContent == null)
                {
                    // We only support LinkLoadContent
                    loadResults.LoadStatus = ExternalResourceLoadStatus.FailedToLoad;
                    return;
                }

                LoadOperationType loadType = loadContext.LoadOperationType;

                // Default is no remote version of the item which is the original. Empty string is used to communicate that to the UI layer.
                loadResults.Version = String.Empty;

                // Get the links version if it is there.
                String itemUrnString;
                String projectIdString;
                String versionName = null;
                // The item lookup runs only when both optional keys exist. Otherwise versionName
                // stays null and InsureLocalCopyIsUpToDate fetches the model name from the
                // management client instead.
                if (refInfo.TryGetValue(ForgeDmProjectId, out projectIdString) && refInfo.TryGetValue(ForgeDmItemUrn, out itemUrnString))
                {
                    var itemUrn = Autodesk.Extensions.Urn.FromString(itemUrnString);
                    C4RModelItem item = _cloudResourceManager.GetItem(region, projectIdString, itemUrn, false) as C4RModelItem;
                    if (item == null)
                    {
                        // Throwing here lands in the catch below, which sets FailedToLoad,
                        // journals the exception and rethrows it.
                        throw new Exception($"Unable to get item '{itemUrn}' from project '{projectIdString}'.");
                    }
                    loadResults.Version = String.Empty;
                    // If we're looking at an original item then we know there's no version associated with it. 
                    if (!_cloudResourceManager.IsModelItemOriginal(region, item))
                    {
                        // For a non-original item, the tip version id becomes the reported version
                        // and is later set as the central path's version URN.
                        loadResults.Version = item.Tip.Version.Id;
                    }
                    // Falls back to the item's display name when the tip has no version or the
                    // version has no name.
                    versionName = item.Tip.Version?.Name ?? item.DisplayName;
                }

                // Run some checks between the loaded document and the new link.
                if (CurrentDocument != null)
                {
                    // Test before and/or send appropriate warning message.
                    var modelPath = CurrentDocument.GetCloudModelPath();
                    Guid currDocGuidModelGuid = modelPath.GetModelGUID();
                    Guid currDocGuidProjectGuid = modelPath.GetProjectGUID();

                    // A link must live in the host document's project. For example, a host in
                    // project A linking a model from project B fails, and both projects' names are
                    // looked up only to build the exception message.
                    if (projectGuid != currDocGuidProjectGuid)
                    {
                        string currProjectName;
                        string currModelName;

                        _synchronousManagementClientAccess.GetProjectAndModelName(region, currDocGuidProjectGuid, currDocGuidModelGuid,
                            out currProjectName, out currModelName);

                        string linkedProjectName;
                        string linkedModelName;

                        _synchronousManagementClientAccess.GetProjectAndModelName(region, projectGuid, modelGuid, out linkedProjectName, out linkedModelName);

                        throw new InvalidLinkBetweenDifferentA360ProjectsException(currProjectName, currModelName, linkedModelName);
                    }
                }

                // The cache entry is prepared before its path is requested, so getLinkedModel can
                // return a location for this project and model pair.
                Autodesk.Revit.DB.Collaborate.LocalCloudCache.prepareForLinkedModelAddition(projectGuid, modelGuid);

                // get linkedModel path
                string localCopy = Autodesk.Revit.DB.Collaborate.LocalCloudCache.getLinkedModel(projectGuid, modelGuid);


                FilePath filePath = new FilePath(localCopy);
                // The result decides the load status. The data path is still set on the content
                // when the refresh fails.
                bool modelIsSetUp = InsureLocalCopyIsUpToDate(
                    loadType,
                    localCopy,
                    region,
                    projectGuid,
                    modelGuid,
                    loadResults.Version,
                    versionName);

                linkLoadContent.SetLinkDataPath(filePath);
                loadResults.LoadStatus = modelIsSetUp ? ExternalResourceLoadStatus.Loaded : ExternalResourceLoadStatus.FailedToLoad;
            }
            catch (Exception e)
            {
                // An unauthorized-access failure is replaced by a plain exception naming the model
                // and project GUIDs. It is thrown before the journal call, so this case is neither
                // journaled nor given a load status.
                if (e is DataStorageClient.Exceptions.ServerUnauthorizedResourceException)
                {
                    throw new Exception($"The user does does not have access to the link {modelGuid} in the project {projectGuid}.");
                }
                else
                    loadResults.LoadStatus = ExternalResourceLoadStatus.FailedToLoad;
                // Every other failure is journaled after the status is set to FailedToLoad, and
                // the original exception is rethrown unchanged.
                CollaborateUtils.JournalCollaborationException("A360ResourceServerLinkedModelHelper.LoadResource", "Exception encountered. ", e);
                throw;
            }
        }

        /// <summary>
        /// Wraps the browse logic so any exception is journaled under this method's name and then
        /// rethrown.
        /// </summary>
        public void SetupBrowserData(ExternalResourceBrowserData browseData)
        {
            try
            {
                SetupBrowserDataImpl(browseData);
            }
            catch (Exception e)
            {
                CollaborateUtils.JournalCollaborationException("A360ResourceServerLinkedModelHelper.SetupBrowserData", "Exception encountered. ", e);
                throw;
            }
        }

        /// <summary>
        /// Requests for other resource types are ignored. The navigation helper classifies the
        /// requested folder path as Root, Project or Folder, and any other classification adds
        /// nothing to the browse data.
        /// </summary>
        public void SetupBrowserDataImpl(ExternalResourceBrowserData browseData)
        {
            string folderPath = browseData.FolderPath;
            ExternalResourceMatchOptions queryOpts = browseData.GetMatchOptions();
            if (!SupportsExternalResourceType(queryOpts.ResourceType))
                return;

            var currentModelPath = CurrentDocument.GetCloudModelPath();
            string hostRegion = currentModelPath.Region;
            Guid projectGuid = currentModelPath.GetProjectGUID();
            Guid modelGuid = currentModelPath.GetModelGUID();

            // Find resource we're going to
            CloudResourceType resType = _resourceNavigationHelper.Initialize(folderPath);

            // Find project of current open document
            IProject project = _resourceNavigationHelper.GetProject(hostRegion, projectGuid);
    
            // put project routes into the browser
            if (resType == CloudResourceType.Root)
            {
                // The hub id is taken from the host project's external service data. Single throws
                // unless exactly one service is attached, and the cast requires that data to be a
                // Dictionary<string, object>.
                String hostHubId = ((Dictionary<string, object>)project.ExternalServices.Single().Data)[Constants.ExternalServicesHubId].ToString();
                // If no hub under the path matches, folderPath stays unchanged and _hubIdAsPath
                // becomes the bare root path.
                AddHubIdToFolderPath(ref folderPath, hostHubId);

                _hubIdAsPath = folderPath;

                // At root only the host project is offered, so the browser can't reach models in
                // other projects.
                AddProjectToBrowseData(browseData, hostRegion, folderPath, projectGuid);
            }
            // handle getting top-level folders + files as defined by A360
            else if (CloudResourceType.Project == resType)
            {
                // Project and folder paths arrive without the hub part. Prefixing the stored
                // root-plus-hub path rebuilds the full path the navigation helper expects.
                AddTopFolderContentsToBrowseData(browseData, hostRegion, _hubIdAsPath + folderPath, modelGuid);
            }
            else if (CloudResourceType.Folder == resType)
            {
                AddFolderContentsToBrowseData(browseData, hostRegion, _hubIdAsPath + folderPath, modelGuid);
            }
        }

        /// <summary>
        /// Check if we support an external resource type so we can guard from irrelvant requests.
        /// </summary>
        /// <param name="resourceType"></param>
        /// <returns></returns>
        public bool SupportsExternalResourceType(ExternalResourceType resourceType)
        {
            // Only the built-in Revit link type is accepted. Browse and reference requests for
            // anything else are ignored or answered with null.
            return (resourceType == ExternalResourceTypes.BuiltInExternalResourceTypes.RevitLink);
        }

        /// <summary>
        /// The region indexer throws when the key is missing. The two optional keys come back null
        /// when absent, and Urn.TryFromString turns a missing URN into an empty Maybe, so
        /// CreateInSessionPath falls back to a name lookup by GUID.
        /// </summary>
        public string GetInSessionPath(ExternalResourceReference err, string savedPath)
        {
            // Use information from reference to determine if we can use this to create an in session path
            IDictionary<string, string> refInfo = err.GetReferenceInformation();
            String region = refInfo[LinkedRegionKey];
            Guid projectId = A360ResourceServerUtil.ExtractGuid(refInfo, LinkedProjectIdKey);
            Guid modelGuid = A360ResourceServerUtil.ExtractGuid(refInfo, LinkedModelIdKey);
            String forgeDmProjectId;
            refInfo.TryGetValue(ForgeDmProjectId, out forgeDmProjectId);

            String forgeDmItemUrnAsString;
            refInfo.TryGetValue(ForgeDmItemUrn, out forgeDmItemUrnAsString);

            return CreateInSessionPath(region, projectId, modelGuid, forgeDmProjectId, Urn.TryFromString(forgeDmItemUrnAsString));
        }

        /// <summary>
        /// Checks only that the three required keys exist and that both id values parse as GUIDs.
        /// For example, a project id value of "abc" makes it false. The region value and the
        /// optional keys are not inspected.
        /// </summary>
        public bool IsResourceWellFormed(ExternalResourceReference extRef)
        {
            //  We need certain data that we expect to have extracted from the reference information
            IDictionary<string, string> refInfo = extRef.GetReferenceInformation();
            if (!refInfo.ContainsKey(LinkedRegionKey) || !refInfo.ContainsKey(LinkedProjectIdKey) || !refInfo.ContainsKey(LinkedModelIdKey))
            {
                return false;
            }
            Guid projectGuid;
            if (!Guid.TryParse(refInfo[LinkedProjectIdKey], out projectGuid))
            {
                return false;
            }
            Guid modelGuid;
            if (!Guid.TryParse(refInfo[LinkedModelIdKey], out modelGuid))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Determine if a local copy of the model is up-to-date with the central model stored on A360.
        /// </summary>
        /// <param name="localCopy"></param>
        /// <param name="centralModel"></param>
        /// <returns></returns>
        private bool NeedToUpdateLocalCopy(LoadOperationType loadType, String localCopy, ModelPath centralModel)
        {
            // Answers true when the local copy must be rebuilt. A missing file gives true, a
            // non-cloud central path gives false, and a file whose header can't be read gives
            // true. Otherwise the cached central version number, episode GUID and model identity
            // are compared with the central model.
            FileInfo localCopyFileInfo = new FileInfo(localCopy);
            // If the file doesn't exist then we need to create it.
            if (!localCopyFileInfo.Exists)
            {
                return true;
            }

            // For non-cloud models we assume the local copy is valid.   Or if this is an import load.  We still know the document exists anyway.
            if (!centralModel.CloudPath)
            {
                return false;
            }

            // For cloud models we can check the version
            BasicFileInfo docFileInfo = null;
            try
            {
                docFileInfo = BasicFileInfo.Extract(localCopy);
            }
            catch (Exception)
            {
                return true;
            }

            int latestCachedVersion = docFileInfo.LatestCentralVersion;
            Guid latestCachedVersionGuid = docFileInfo.LatestCentralEpisodeGUID;
            Guid cachedModelGuid = docFileInfo.ModelIdentity;

            bool versionsMatch = false;
            try
            {
                versionsMatch = WorksharingUtils.IsUpToDate(centralModel, latestCachedVersion, latestCachedVersionGuid, cachedModelGuid);
            }
            catch (CentralModelIncompatibleRelinquishException relinquishEx)
            {
                CollaborateUtils.JournalCollaborationStatus("IsUpToDate in NeedToUpdateLocalCopy", relinquishEx.ToString());
                versionsMatch = false;
            }
            catch (CentralModelIncompatibleRollbackException rollbackEx)
            {
                CollaborateUtils.JournalCollaborationStatus("IsUpToDate in NeedToUpdateLocalCopy", rollbackEx.ToString());
                versionsMatch = false;
            }
            catch (DataStorageClient.Exceptions.CentralModelException coreEx)
            {
                CollaborateUtils.JournalCollaborationStatus("IsUpToDate in NeedToUpdateLocalCopy", coreEx.ToString());
                throw;
            }

            return (!versionsMatch);
        }

        /// <summary>
        /// Returns true when the cached copy is current or was rebuilt successfully, and false when
        /// names can't be resolved or the rebuild fails. When modelName is empty, both project and
        /// model names come from the management client through the out arguments. Otherwise only
        /// the project name is fetched.
        /// </summary>
        private bool InsureLocalCopyIsUpToDate(LoadOperationType loadType, string localCopy, string linkedModelRegion, Guid linkedModelProjectId, Guid linkedModelModelId, string linkedItemVersionUrn, string modelName)
        {
            CloudPath centralPath = null;
            String linkedModelName = "";
            String projectName;
            if (string.IsNullOrEmpty(modelName))
            {
                _synchronousManagementClientAccess.GetProjectAndModelName(linkedModelRegion, linkedModelProjectId, linkedModelModelId, out projectName, out modelName);
            }
            else
            {
                projectName = _synchronousManagementClientAccess.GetProjectName(linkedModelRegion, linkedModelProjectId);
            }

            // A cloud path needs both names. If either is empty, nothing is downloaded and the
            // load is reported as failed.
            if (!string.IsNullOrEmpty(projectName) && !string.IsNullOrEmpty(modelName))
            {
                centralPath = new CloudPath(
                    linkedModelRegion,
                    linkedModelProjectId,
                    projectName,
                    linkedModelModelId, modelName);
                // A null version URN is turned into an empty one. LoadResource passes an empty
                // string for original items, so the central path then names no specific version.
                centralPath.SetVersionUrn(linkedItemVersionUrn ?? string.Empty);
                linkedModelName = ModelPathUtils.ConvertModelPathToUserVisiblePath(centralPath);
                bool updateCopy = NeedToUpdateLocalCopy(loadType, localCopy, centralPath);
                if (!updateCopy)
                {
                    // The projectLocal document is current so no work is needed.
                    CollaborateUtils.JournalCollaborationStatus("InsureLocalCopyIsUpToDate","RVT link \"" + linkedModelName + "\" is already up-to-date with its central model.");
                    return true;
                }
            }
            else
            {
                CollaborateUtils.JournalCollaborationStatus("InsureLocalCopyIsUpToDate", "Failed to get the project and model names.");
                return false;
            }
            
            FilePath localCopyToUpdate = new FilePath(localCopy);
            // Recreates the local copy from the central path at the cache location. Only a Success
            // result counts as synced.
            bool areModelsSynced = Autodesk.Revit.RelatedFileUtils.CreateRelatedFile(centralPath, localCopyToUpdate, true, RelatedFileType.RevitFile) == RelatedFileResult.Success;

            if (areModelsSynced)
            {
                CollaborateUtils.JournalCollaborationStatus("InsureLocalCopyIsUpToDate", "RVT link \"" + linkedModelName + "\" has been successfully recreated from its central model.");
            }
            else
            {
                CollaborateUtils.JournalCollaborationStatus("InsureLocalCopyIsUpToDate", "failure while trying to recreate RVT link \"" + linkedModelName + "\" from its central model.");
            }
            return areModelsSynced;
        }

        /// <summary>
        /// The reference uses the host document's project GUID, not the model's own. This matches
        /// the same-project rule enforced in LoadResource. A non-empty version goes through the
        /// version-taking AddResource overload.
        /// </summary>
        private void AddModelToBrowseData(ExternalResourceBrowserData browseData, String region, Guid modelGuid, String modelName, String forgeDmProjectId = null, Urn forgeDmItemUrn = null, String forgeDmVersionUrn = null)
        {
            Guid projectId = this.CurrentDocument.GetCloudModelPath().GetProjectGUID();

            IDictionary<string, string> refMap = CreateReferenceInformation(region, projectId, modelGuid, forgeDmProjectId, forgeDmItemUrn);

            if (!String.IsNullOrEmpty(forgeDmVersionUrn))
            {
                browseData.AddResource(modelName, forgeDmVersionUrn, refMap);
            }
            else
            {
                browseData.AddResource(modelName, refMap);
            }
        }

        /// <summary>
        /// GUIDs are stored with Guid.ToString, and IsResourceWellFormed parses them back. The
        /// optional pair is written only when the project id is non-empty and the URN is non-null.
        /// For example, a project id with a null URN yields a map with just the three required
        /// keys.
        /// </summary>
        public static IDictionary<string, string> CreateReferenceInformation(String region, Guid projectGuid, Guid modelGuid, String forgeDmProjectId, Extensions.Urn forgeDmItemUrn)
        {
            IDictionary<string, string> refInformationMap = new Dictionary<string, string>();
            refInformationMap[LinkedRegionKey] = region;
            refInformationMap[LinkedProjectIdKey] = projectGuid.ToString();
            refInformationMap[LinkedModelIdKey] = modelGuid.ToString();
            if (!String.IsNullOrEmpty(forgeDmProjectId) && forgeDmItemUrn != null)
            {
                refInformationMap[ForgeDmProjectId] = forgeDmProjectId;
                refInformationMap[ForgeDmItemUrn] = forgeDmItemUrn.ToString();
            }

            return refInformationMap;
        }

        // On the project level we need to append the a360 region/hub id
        private void AddHubIdToFolderPath(ref string folderPath, string hostHubId)
        {
            // The first hub whose non-empty id equals the host hub id is appended directly, with
            // no separator. If none matches, the path is left as is.
            List<HubResource> hubs = _resourceNavigationHelper.GetHubResources(folderPath);
            foreach(var hub in hubs)
            {
                var h = hub.GetHub();
                if (!String.IsNullOrEmpty(h.Id) && h.Id == hostHubId)
                {
                    folderPath += h.Id;
                    return;
                }
            }
        }

        private void AddProjectToBrowseData(ExternalResourceBrowserData browseData, String hostProjectRegion, String folderPath, Guid hostProjectGuid)
        {
            // Adds at most one subfolder, for the project whose non-empty GUID equals the host
            // project GUID, shown with the project icon.
            List<ProjectResource> projects = _resourceNavigationHelper.GetProjectResources(folderPath);

            foreach (ProjectResource project in projects)
            {
                var p = project.GetProject();
                var gid = p.Guid;
                if (Guid.Empty != gid && gid == hostProjectGuid)
                {
                    browseData.AddSubFolder(p.Name, projectIconPath.Value);
                    return;
                }
            }
        }
        private void AddTopFolderContentsToBrowseData(ExternalResourceBrowserData browseData, String hostModelRegion, String folderPath, Guid hostModelGuid)
        {
            // Top-level contents of a project come from a different navigation call than ordinary
            // folder contents. Both then feed the shared overload below.
            List<FolderContentResource> folderContents = _resourceNavigationHelper.GetTopFolderContentResources(folderPath);

            // Add routes to the browse data
            AddFolderContentsToBrowseData(browseData, hostModelRegion, folderContents, hostModelGuid);
        }

        private void AddFolderContentsToBrowseData(ExternalResourceBrowserData browseData, String hostModelRegion, String folderPath, Guid hostModelGuid)
        {
            // handle getting other folder and files
            List<FolderContentResource> folderContents = _resourceNavigationHelper.GetFolderContentResources(folderPath);

            // Add routes to the browse data
            AddFolderContentsToBrowseData(browseData, hostModelRegion,  folderContents, hostModelGuid);
        }

        /// <summary>
        /// Subfolders are added before models, so browse data lists folders first.
        /// </summary>
        private void AddFolderContentsToBrowseData(ExternalResourceBrowserData browseData, String hostModelRegion, List<FolderContentResource> folderContents, Guid hostModelGuid)
        {
            // Add Folder routes
            AddFoldersToBrowseData(browseData, folderContents);

            // Add Model files
            AddModelsToBrowseData(browseData, hostModelRegion, folderContents, hostModelGuid);
        }

        private void AddFoldersToBrowseData(ExternalResourceBrowserData browseData,  List<FolderContentResource> folderContents)
        {
            // Get the Folders that are in the current folderContents
            List<FolderResource> childFolders = _resourceNavigationHelper.GetFolderResources(folderContents, true);

            // For debug to track down intermittent duplication issue
            List<string> addedFolders = new List<string>();
            string folder = string.Empty;

            // Add Folder routes
            try
            {
                foreach (FolderResource childFolder in childFolders)
                {
                    var name = childFolder.GetName();
                    var id = childFolder.GetId();
                    folder = name + "-" + id; //for debugging
                    browseData.AddSubFolder(name);
                    addedFolders.Add(folder);
                }
            }
            catch (Exception e)
            {
                // The folder variable holds the last name and id pair assigned. If AddSubFolder
                // failed, that is the failing folder. If GetName or GetId threw, it is the
                // previous folder, or empty on the first one. The exception is journaled and
                // rethrown, aborting the browse.
                string msg = $"Failed to add {folder} due to {e.GetType().Name}. Folders already added: {string.Join(", ", addedFolders)}";
                CollaborateUtils.JournalCollaborationException("A360ResourceServerLinkedModelHelper.AddFoldersToBrowseData",msg, e);
                throw;
            }
        }

        /// <summary>
        /// Skips models with an empty GUID and the host model itself, so a document can't be
        /// offered as a link to itself. A Revit ArgumentException for one model is journaled and
        /// that model is skipped. Any other exception is journaled and rethrown.
        /// </summary>
        private void AddModelsToBrowseData(ExternalResourceBrowserData browseData, String hostModelRegion, List<FolderContentResource> folderContents, Guid hostModelGuid)
        {
            // Get the Models that are in the current folderContents
            List<ModelResource> models = _resourceNavigationHelper.GetModelResources(folderContents, true);

            var cm = _cloudResourceManager;
            foreach (ModelResource model in models)
            {
                var m = model.Model;
                if (Guid.Empty != m.ModelGuid && m.ModelGuid != hostModelGuid)
                {
                    var project = model.GetProject();
                    try
                    {
                        // Default is no remote version of the item which is the original. Empty string is used to communicate that up the stack to the UI layer.
                        String itemVersionString = cm.IsModelItemOriginal(hostModelRegion, m) ? String.Empty : m.Tip.Version.Id;
                        AddModelToBrowseData(browseData, hostModelRegion, m.ModelGuid, model.GetName(),
                            project.Id, Extensions.Urn.FromString(m.Id), itemVersionString);
                    }
                    catch (Autodesk.Revit.Exceptions.ArgumentException e)
                    {
                        CollaborateUtils.JournalCollaborationException("A360ResourceServerLinkedModelHelper.AddModelsToBrowseData", $"Failed to add {model.GetName()} (Id: {model.GetId()}) due to {e.GetType().Name}", e);
                    }
                    catch (Exception e)
                    {
                        CollaborateUtils.JournalCollaborationException("A360ResourceServerLinkedModelHelper.AddModelsToBrowseData", $"Failed to add {model.GetName()} (Id: {model.GetId()}) due to {e.GetType().Name}", e);
                        throw;
                    }
                }
            }
        }
        /// <summary>
        /// With both data management values, the path and name come from the cloud item. The
        /// display name replaces the version name when the version name parses as a GUID. Without
        /// them, both names come from the management client by GUID. An empty string is returned
        /// when either name is missing, which includes a null item.
        /// </summary>
        private String CreateInSessionPath(String region, Guid projectId, Guid modelId, String forgeDmProjectId, Extensions.Maybe<Urn> forgeDmItemUrn)
        {
            String projectName;
            String modelName;
            String pathInProject = "";
            if (!String.IsNullOrEmpty(forgeDmProjectId) && forgeDmItemUrn.HasValue)
            {
                C4RModelItem item = _cloudResourceManager.GetItem(region, forgeDmProjectId, forgeDmItemUrn.Value, true) as C4RModelItem;
                var itemVersionName = item?.Tip.Version?.Name;
                var itemDisplayName = item?.DisplayName;
                // A null pathInProject adds nothing when concatenated in the three-argument
                // CreateInSessionPath.
                pathInProject = (item == null || !item.PathInProject.HasValue) ? null : item.PathInProject.Value;
                modelName = (IsGuid(itemVersionName) && !string.IsNullOrEmpty(itemDisplayName)) ? itemDisplayName : itemVersionName;
                projectName = _synchronousManagementClientAccess.GetProjectName(region, projectId);
            }
            else
            {
              _synchronousManagementClientAccess.GetProjectAndModelName(region, projectId, modelId, out projectName, out modelName);
            }

            if (!String.IsNullOrEmpty(projectName) && !String.IsNullOrEmpty(modelName))
            {
                return CreateInSessionPath(projectName, pathInProject, modelName);
            }

            return "";
        }

        /// <summary>
        /// Null or empty names are not GUIDs. Otherwise Guid.TryParse decides, so a version name
        /// such as a bare GUID string triggers the display-name fallback.
        /// </summary>
        private bool IsGuid(String name)
        {
            if (String.IsNullOrEmpty(name))
                return false;

            Guid dest;
            return Guid.TryParse(name, out dest);
        }

        private string CreateInSessionPath(string projectName, string pathInProject, string resourceName)
        {
            return "Autodesk Docs://" + projectName + pathInProject + "/" + resourceName;
        }
        
        /// <summary>
        /// Unloads any a360 based links on the given document.
        /// </summary>
        /// <param name="doc"></param>
        internal static void UnloadCloudBasedLinks(Document doc)
        {
            // get all loaded types on this document
            IList<ElementId> allLoadedTypes = RevitLinkType.GetLinks(doc, true, false);
            // Only link types that are currently loaded are considered. Each link type's Revit
            // link reference is checked, and only those whose ServerId equals this server's id are
            // unloaded, leaving links from other servers loaded.
            foreach (ElementId loadedTypeId in allLoadedTypes)
            {
                if (RevitLinkType.IsLoaded(doc, loadedTypeId))
                {
                    RevitLinkType loadedType = doc.GetElement(loadedTypeId) as RevitLinkType;
                    
                    // should never be null but just in case
                    if (loadedType != null)
                    {
                        ExternalResourceReference ler = loadedType.GetExternalResourceReference(ExternalResourceTypes.BuiltInExternalResourceTypes.RevitLink);

                        // our marker
                        if (ler.ServerId == A360ResourceServer.ServerId)
                        {
                            // read to unload
                            loadedType.Unload(null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for unsupported resource types and non-cloud paths. The region and model
        /// GUID come from the given path, but the project GUID comes from the host document, so the
        /// model is treated as belonging to the host's project.
        /// </summary>
        public ExternalResourceReference GetExternalResourceReferenceFromModelPath(ModelPath modelPath, ExternalResourceType resourceType)
        {
            // Guard against our models being loaded as for some reason.
            if (!SupportsExternalResourceType(resourceType))
                return null;

            if (!modelPath.CloudPath)
                return null;

            string hubRegion = modelPath.Region;
            var projectGuid = this.CurrentDocument.GetCloudModelPath().GetProjectGUID();
            var modelGuid = modelPath.GetModelGUID();

            string hubId;
            string projectId;
            _synchronousManagementClientAccess.GetHubIdAndProjectId(hubRegion, projectGuid, out hubId, out projectId);
            // The item URN is the key of the fourth element of the model info tuple, and it fills
            // the optional URN entry of the reference map.
            string itemUrn = this._cloudResourceManager.GetModelInfo(hubRegion, projectGuid, modelGuid).Item4.Key;

            IDictionary<string, string> refMap = CreateReferenceInformation(hubRegion, projectGuid, modelGuid, projectId, Extensions.Urn.FromString(itemUrn));

            // Create extra user visible information from the model path.
            String userVisiblePath = Autodesk.Revit.DB.ModelPathUtils.ConvertModelPathToUserVisiblePath(modelPath);
            // The reference carries this server's id, the map, an empty version string and the
            // user-visible form of the model path.
            return new ExternalResourceReference(_server.GetServerId(), refMap, "", userVisiblePath);
        }
    }
}
