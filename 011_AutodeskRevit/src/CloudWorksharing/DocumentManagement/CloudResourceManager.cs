/*
 * Browses cloud hubs, projects, folders and items through a region-specific data-management
 * client, and finds a cloud model's hub, project, folder and item from a project GUID and a model
 * GUID. Each browsing method gets a client for the region and returns an empty result when there
 * is none. It journals the start, finish and any exception of each call, and rethrows exceptions
 * after journaling them. Paged requests ask for 200 entries per page and follow NextPage until
 * none is left. GetModelInfo resolves the project through the management service, then asks that
 * service for the model, and on an unauthorized or forbidden reply falls back to a breadth-first
 * walk of the project's folders. Several synchronous wrappers block on the async calls.
 */
using Autodesk.Extensions;
using Autodesk.Extensions.Comparison;
using Autodesk.Revit.CloudConfiguration;
using Autodesk.Revit.CloudWorksharing.ModelEditingPermissions;
using Autodesk.Revit.CloudWorksharing.Shared;
using Autodesk.C4R.Model.Client;
using Autodesk.Gateway.Client.Entities;
using Autodesk.Gateway.Client.Entities.Generic;
using Autodesk.Gateway.Client.Forge;
using Autodesk.Management.Client;
using Autodesk.Revit.ApplicationServices;
using JsonApiSerializer.JsonApi;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net;
using Autodesk.Http;

namespace Autodesk.Revit.CloudWorksharing.DocumentManagement
{
    /// <summary>
    /// Entry point for cloud document browsing. GetModelInfo is the main lookup, and the other
    /// methods serve it or serve folder-browsing callers.
    /// </summary>
    public class CloudResourceManager
    {
        /// <summary>
        /// Supplies the default region used by GetHubsAsync.
        /// </summary>
        private readonly ICloudConfigurationProvider _cloudConfigurationProvider;
        /// <summary>
        /// Hands out one data-management client per region string. A null client makes each method
        /// return its empty or false result instead of throwing.
        /// </summary>
        private readonly ICloudWorksharingClientProvider<IForgeDmClient> _forgeDmClientProvider;
        /// <summary>
        /// Management-service client used to resolve projects and models by GUID in GetProjectInfo,
        /// GetModelInfo and IsModelItemOriginal.
        /// </summary>
        private readonly ManagementServiceClient _smRCMMgmtServiceClient;

        /// <summary>
        /// Set once by EnsureGatewayClientInitializedAsync. Later calls return early because of it.
        /// </summary>
        private bool m_isGatewayClientInitialized;

        public CloudResourceManager(
            ControlledApplication application,
            ICloudConfigurationProvider cloudConfigurationProvider,
            ICloudWorksharingClientProvider<IForgeDmClient> forgeDmClientProvider,
            ICloudWorksharingClientProvider<IManagementClient> managementClientProvider,
            ICloudWorksharingClientProvider<IModelsDataClient> modelsDataClientProvider,
            IModelEditingPermissionsService modelEditingPermissionsService)
        {
            Check.IsNotNull(cloudConfigurationProvider, nameof(cloudConfigurationProvider));
            Check.IsNotNull(forgeDmClientProvider, nameof(forgeDmClientProvider));
            
            _cloudConfigurationProvider = cloudConfigurationProvider;
            _forgeDmClientProvider = forgeDmClientProvider;

            // The application, the management and models-data client providers, and the
            // permissions service are passed only into this management service client.
            _smRCMMgmtServiceClient = new ManagementServiceClient(application, managementClientProvider, modelsDataClientProvider, modelEditingPermissionsService);
        }

        /// <summary>
        /// Hub ids that begin with "a." count as team hubs. GetTopFolderContents uses this test to
        /// choose between reading the root folder and building entries from top folders.
        /// </summary>
        internal bool IsTeamHub(string hubId)
        {
            return hubId.StartsWith("a.");
        }

        /// <summary>
        /// Uses the same "a." prefix test as IsTeamHub, applied to a project id.
        /// </summary>
        internal bool IsTeamProject(string projectId)
        {
            return projectId.StartsWith("a.");
        }

        /// <summary>
        /// The first call sets the flag and returns true. Every later call returns true at once
        /// without entering the try block.
        /// </summary>
        public async Task<bool> EnsureGatewayClientInitializedAsync()
        {
            if (m_isGatewayClientInitialized)
            {
                return true;
            }
            
            try
            {
                m_isGatewayClientInitialized = true;

                // Task.FromResult gives an already-completed task, so this await finishes
                // synchronously.
                return await Task.FromResult(true);
            }
            catch (Exception e)
            {
                CollaborateUtils.JournalCollaborationStatus("EnsureGatewayClientInitialized", "Failed to initialize gateway client due to " + e.Message);

                return false;
            }
        }

        /// <summary>
        /// Blocks the calling thread on GetHubsAsync. An exception from the async method surfaces
        /// wrapped in an AggregateException through Result.
        /// </summary>
        internal List<Hub> GetHubs(string region = null)
        {
            return GetHubsAsync(region).Result;
        }

        internal async Task<List<Hub>> GetHubsAsync(string region = null)
        {
            CollaborateUtils.JournalCollaborationStatus("CloudResourceManager.GetHubs", "starting to get hubs.");

            var hubs = new List<Hub>();

            try
            {
                // Requests go to the client for the configured default region.
                var client = _forgeDmClientProvider.GetClient(_cloudConfigurationProvider.DefaultRegion);
                if(client == null)
                {
                    return hubs;
                }

                var request = new GetHubsRequest
                {
                    
                };
                var task = client.GetHubsAsync(request);
                var response = await task.ConfigureAwait(false);

                // Hubs are returned only when the response passes the shared success check.
                // Otherwise the empty list falls through to the final return.
                if (CollaborateUtils.CheckRequestSuccess("CloudResourceManager.GetHubs", "get hubs", response))
                {
                    CollaborateUtils.JournalCollaborationStatus("CloudResourceManager.GetHubs", "processing successful response.");

                    hubs = response.Hubs.Data.ToList();

                    // Sorted by name, ignoring case, under the invariant culture, so the order
                    // does not depend on the user's locale.
                    hubs.Sort((x, y) => string.Compare(x.Name, y.Name, StringComparison.InvariantCultureIgnoreCase));

                    return hubs;
                }

                // Journaled only on the unsuccessful path, because the success path has already
                // returned.
                CollaborateUtils.JournalCollaborationStatus("CloudResourceManager.GetHubs", "finished getting hubs.");
            }
            catch (Exception e)
            {
                CollaborateUtils.JournalCollaborationStatus("CloudResourceManager.GetHubs", "exception getting hubs. Exception: " + e.Message);

                throw;
            }
            

            return hubs;
        }

        internal List<Project> GetProjects(string hubId, string region)
        {
            List<Project> projects = new List<Project>();

            CollaborateUtils.JournalCollaborationStatus("CloudResourceManager.GetProjects", "starting to get projects for hub '" + hubId + "'.");

            try
            {
                var client = _forgeDmClientProvider.GetClient(region);
                if (client == null)
                {
                    return projects;
                }

                // Paging starts at the first page with 200 entries per page. The loop ends when
                // the response carries no NextPage.
                var pageParams = PageParams.CreateFirstPage(200);
                int currentPageNumber = 0;

                while (pageParams.HasValue)
                {
                    var request = new GetProjectsRequest
                    {
                        HubId = hubId,
                        PageParams = pageParams.Value
                    };
                    var task = client.GetProjectsAsync(request);
                    // WhenAny completes when the request completes, whether it succeeded or
                    // faulted, and does not rethrow its exception. Wait therefore only blocks, and
                    // the outcome is judged by CheckRequestSuccess on the finished task.
                    Task.WhenAny(task).Wait();
                    if (!CollaborateUtils.CheckRequestSuccess(
                        "CloudResourceManager.GetProjects", 
                        $"GetProjectsAsync(page#={currentPageNumber}, correlationId={request.Headers[HeaderNames.XAdsCorrelationId]})", 
                        task))
                    {
                        // One failed page discards every project collected from earlier pages. The
                        // caller gets an empty list rather than a partial one.
                        return new List<Project>();
                    }

                    // Result is read only after the success check, so a faulted task is not
                    // unwrapped here.
                    var response = task.Result;
                    foreach (var project in response.Projects)
                    {
                        projects.Add(project);
                    }

                    pageParams = response.NextPage;
                    currentPageNumber++;
                }

                CollaborateUtils.JournalCollaborationStatus("CloudResourceManager.GetProjects", "finished getting projects for hub '" + hubId + "'.");
            }
            catch (Exception e)
            {
                CollaborateUtils.JournalCollaborationStatus("CloudResourceManager.GetProjects", "exception getting projects for hub '" + hubId + "'. Exception: " + e.Message);

                throw;
            }
            
            // String.CompareTo compares under the current culture. The sort runs once, after all
            // pages have been merged.
            projects.Sort((x, y) => x.Name.CompareTo(y.Name));

            return projects;
        }

        /// <summary>
        /// Returns the entries shown at a project's top level. The entries are in the same
        /// FolderContents shape for both hub kinds, so callers can treat them alike.
        /// </summary>
        internal List<FolderContents> GetTopFolderContents(string hubId, string region, string projectId, Urn rootFolderUrn)
        {
            var topFolderContents = new List<FolderContents>();

            if (IsTeamHub(hubId))
            {
                // Team hubs read the root folder directly and leave out items filtered as
                // single-user models.
                topFolderContents = GetFolderContents(region, projectId, rootFolderUrn, false);
            }
            else
            {
                // For BIM 360 Docs projects, folder content is null so need to construct top folder content 
                var folders = GetTopFolders(hubId, region, projectId);
                foreach (var topFolder in folders)
                {
                    // Each top folder becomes a Folder-type entry with a null Item, so GetFolders
                    // picks it up and GetItems skips it.
                    FolderContents topFolderContent = new FolderContents()
                    {
                        Type = FolderContentsType.Folder,
                        Folder = topFolder,
                        Item = null
                    };
                    topFolderContents.Add(topFolderContent);
                }
            }

            return topFolderContents;
        }

        /// <summary>
        /// projectFileOnly is passed to the request as ProjectFilesOnly. The traversal and
        /// GetTopFolderContents call this method with the default false.
        /// </summary>
        internal List<Folder> GetTopFolders(string hubId, string region, string projectId, bool projectFileOnly = false)
        {
            List<Folder> topFolders = new List<Folder>();

            CollaborateUtils.JournalCollaborationStatus("CloudResourceManager.GetTopFolders", $"starting to get top folders for hub '{hubId}' in region '{region}' and project '{projectId}'.");

            try
            {
                var client = _forgeDmClientProvider.GetClient(region);
                if (client == null)
                {
                    return topFolders;
                }

                var request = new GetTopFoldersRequest
                {
                    HubId = hubId,
                    ProjectId = projectId,
                    ProjectFilesOnly = projectFileOnly
                };
                var task = client.GetTopFoldersAsync(request);
                // The task goes straight to the success check without a separate wait in this
                // method. Folders are read only if the check passes, and otherwise the list stays
                // empty.
                if (CollaborateUtils.CheckRequestSuccess("CloudResourceManager.GetTopFolders", "get top folders", task))
                {
                    CollaborateUtils.JournalCollaborationStatus("CloudResourceManager.GetTopFolders", $"processing successful response for hub '{hubId}' in region '{region}' and project '{projectId}'.");

                    var response = task.Result;
                    foreach (var folder in response.Folders)
                    {
                        topFolders.Add(folder);
                    }
                }

                CollaborateUtils.JournalCollaborationStatus("CloudResourceManager.GetTopFolders", $"finished getting top folders for hub '{hubId}' in region '{region}' and project '{projectId}'.");
            }
            catch (Exception e)
            {
                CollaborateUtils.JournalCollaborationStatus("CloudResourceManager.GetTopFolders", $"exception getting top folders for hub '{hubId}' and project '{projectId}'. Exception: {e.Message}");

                throw;
            }

            // Folders are sorted by name under the current culture after they are collected.
            topFolders.Sort((a, b) => String.Compare(a.Name, b.Name, StringComparison.CurrentCulture));

            return topFolders;
        }

        internal List<FolderContents> GetFolderContents(string region, string projectId, Urn folderUrn, bool includeSingleUserModel)
        {
            // GetAwaiter().GetResult() rethrows the original exception rather than an
            // AggregateException, unlike the Result calls used elsewhere in this class.
            return GetFolderContentsAsync(region, projectId, folderUrn, includeSingleUserModel).GetAwaiter().GetResult();
        }

        internal async Task<List<FolderContents>> GetFolderContentsAsync(string region, string projectId, Urn folderUrn, bool includeSingleUserModel)
        {
            List<FolderContents> folderContents = new List<FolderContents>();
            
            CollaborateUtils.JournalCollaborationStatus("CloudResourceManager.GetFolderContentsAsync", $"starting to get folder contents for project '{projectId}' and folder '{folderUrn}'.");

            try
            {
                var forgeClient = _forgeDmClientProvider.GetClient(region);
                if (forgeClient == null)
                {
                    return folderContents;
                }

                // Same paging scheme as GetProjects: 200 entries per page, looping until NextPage
                // has no value.
                var pageParams = PageParams.CreateFirstPage(200);
                int currentPageNumber = 0;
                while (pageParams.HasValue)
                {
                    var request = new GetFolderContentsRequest
                    {
                        ProjectId = projectId,
                        FolderUrn = folderUrn,
                        PageParams = pageParams.Value
                    };

                    var task = forgeClient.GetFolderContentsAsync(request);
                    // Awaiting WhenAny lets the request finish without throwing here.
                    // CheckRequestSuccess then judges the completed task.
                    await Task.WhenAny(task).ConfigureAwait(false);
                    if (!CollaborateUtils.CheckRequestSuccess(
                        "CloudResourceManager.GetFolderContentsAsync", 
                        $"GetFolderContentsAsync(page#={currentPageNumber}, correlationId={request.Headers[HeaderNames.XAdsCorrelationId]})", 
                        task))
                    {
                        // Any failed page empties the whole result, including folders and items
                        // already gathered from earlier pages.
                        return new List<FolderContents>();
                    }

                    var response = task.Result;

                    // Rebuilt on every page, so only included data from the same page can filter
                    // that page's items. Despite its name, the set holds GUIDs of models marked
                    // "singleuser".
                    HashSet<Guid> multiUserModelIds = new HashSet<Guid>();

                    // Save the single-user model ids from the included section
                    if (response.Document.Included != null)
                    {
                        foreach (JObject result in response.Document.Included)
                        {
                            // The model type and GUID are read from the JSON-API included section
                            // at extension.data. An entry whose GUID fails to parse is ignored.
                            bool isSingleUserModel = (string)result.SelectToken("extension.data.modelType") == "singleuser";
                            if (isSingleUserModel && Guid.TryParse((string)result.SelectToken("extension.data.modelGuid"), out Guid id))
                            {
                                multiUserModelIds.Add(id);
                            }
                        }
                    }

                    // Save the folder first
                    foreach (var folder in response.Folders)
                    {
                        // Within each page, folders are added before items. Across pages the order
                        // is page 1 folders, page 1 items, page 2 folders, and so on.
                        folderContents.Add(new FolderContents
                        {
                            Folder = folder,
                            Type = FolderContentsType.Folder
                        });
                    }

                    // Save the file with filter for link file (single user model)
                    foreach (var folderItem in response.FolderItems)
                    {
                        // Example: with includeSingleUserModel false, an included entry with
                        // modelType "singleuser" and modelGuid G makes a C4RModelItem whose
                        // ModelGuid is G be skipped. Items that are not C4RModelItem are always
                        // kept.
                        if (!includeSingleUserModel && folderItem is C4RModelItem c4RModel && multiUserModelIds.Contains(c4RModel.ModelGuid))
                        {
                            continue;
                        }

                        folderContents.Add(new FolderContents
                        {
                            Item = folderItem,
                            Type = FolderContentsType.Item
                        });
                    }

                    pageParams = response.NextPage;
                    currentPageNumber++;
                }

                CollaborateUtils.JournalCollaborationStatus("CloudResourceManager.GetFolderContentsAsync", $"finished getting folder contents project '{projectId}' and folder '{folderUrn}'.");
            }
            catch (Exception e)
            {
                CollaborateUtils.JournalCollaborationStatus("CloudResourceManager.GetFolderContentsAsync", $"exception getting folder contents project '{projectId}' and folder '{folderUrn}'. Exception: {e.Message}");

                throw;
            }

            return folderContents;
        }
        
        /// <summary>
        /// Keeps only entries with a non-null Folder. Pass sorted false to keep the server order,
        /// as the traversal does.
        /// </summary>
        internal List<Folder> GetFolders(List<FolderContents> folderContents, bool sorted = true)
        {
            List<Folder> folders = new List<Folder>();
            foreach (var folderContent in folderContents)
            {
                if (folderContent.Folder != null)
                {
                    folders.Add(folderContent.Folder);
                }
            }

            if (sorted)
            {
                folders.Sort((a, b) => String.Compare(a.Name, b.Name, StringComparison.CurrentCulture));
            }
            
            return folders;
        }

        /// <summary>
        /// Keeps only entries with a non-null Item, in the same way as GetFolders.
        /// </summary>
        internal List<Item> GetItems(List<FolderContents> folderContents, bool sorted = true)
        {
            List<Item> items = new List<Item>();
            foreach (var folderContent in folderContents)
            {
                if (folderContent.Item != null)
                {
                    items.Add(folderContent.Item);
                }
            }

            if (sorted)
            {
                // Sort key is the tip version's name, or the item's DisplayName when the tip has
                // no version. Example: an item with tip version "B.rvt" sorts before an item with
                // no version and display name "C".
                items.Sort((a, b) => String.Compare(a.Tip.Version?.Name ?? a.DisplayName, b.Tip.Version?.Name ?? b.DisplayName, StringComparison.CurrentCulture));
            }
            
            return items;
        }

        /// <summary>
        /// An empty Item, not null, comes back when there is no client or the request is
        /// unsuccessful. Callers cannot use a null check to tell whether the item was found.
        /// </summary>
        internal Item GetItem(string region, string projectId, Urn itemUrn, bool includePathInProject = false)
        {
            var item = new Item();

            CollaborateUtils.JournalCollaborationStatus("CloudResourceManager.GetItem", $"starting to get item '{itemUrn}' from project '{projectId}'.");

            try
            {
                var client = _forgeDmClientProvider.GetClient(region);               
                if (client == null)
                {
                    return item;
                }

                var request = new GetItemRequest
                {
                    ProjectId = projectId,
                    ItemId = itemUrn,
                    IncludePathInProject = includePathInProject
                };
                var task = client.GetItemAsync(request);
                if (CollaborateUtils.CheckRequestSuccess("CloudResourceManager.GetIem", "get item", task))
                {
                    CollaborateUtils.JournalCollaborationStatus("CloudResourceManager.GetItem", $"processing successful response for item '{itemUrn}' from project '{projectId}'.");

                    var response = task.Result;
                    // The item, including its path in the project when includePathInProject is
                    // true, is taken from the response.
                    item = response.Item;
                }

                CollaborateUtils.JournalCollaborationStatus("CloudResourceManager.GetItem", $"finished getting item '{itemUrn}' from project '{projectId}'.");
            }
            catch (Exception e)
            {
                CollaborateUtils.JournalCollaborationStatus("CloudResourceManager.GetFolderContents", $"exception getting item '{itemUrn}' from project '{projectId}'. Exception: {e.Message}");

                throw;
            }
            
            return item;
        }
        /// <summary>
        /// Breadth-first search from the project's top folders. The first folder, in queue order,
        /// that holds an original item with the requested model GUID wins. Each folder visited
        /// costs one folder-contents request and possibly a management-service call in
        /// IsModelItemOriginal.
        /// </summary>
        internal Tuple<string, KeyValuePair<string, string>, string, KeyValuePair<string, string>> GetModelInfoByTraverseProject(string region, string hubId, string projectId, string projectName, Guid modelGUID)
        {
            Queue<Folder> folders = new Queue<Folder>();
            var top_folders = GetTopFolders(hubId, region, projectId);
            foreach (var top_folder in top_folders)
            {
                folders.Enqueue(top_folder);
            }

            while (folders.Any())
            {
                var folder = folders.Dequeue();

                // Looking for the cloud model
                List<FolderContents> folderContents = GetFolderContents(region, projectId, Urn.FromString(folder.Id), true);
                var items = GetItems(folderContents, false);
                foreach (var item in items)
                {
                    // More than one item can carry the same ModelGuid. IsModelItemOriginal keeps
                    // only the original one.
                    if (item is C4RModelItem modelItem && modelItem.ModelGuid == modelGUID && IsModelItemOriginal(region, modelItem))
                    {
                        // Tuple layout: hub id, then (project id, project name), then the id of
                        // the containing folder, then (item id, item display name). GetModelInfo
                        // builds the same shape.
                        return new Tuple<string, KeyValuePair<string, string>, string, KeyValuePair<string, string>>(
                            hubId,
                            new KeyValuePair<string, string>(projectId, projectName),
                            folder.Id,
                            new KeyValuePair<string, string>(item.Id, item.DisplayName));
                    }
                }

                // Continue finding cloud model in the subfolders
                var subfolders = GetFolders(folderContents, false);
                foreach (var subfolder in subfolders)
                {
                    folders.Enqueue(subfolder);
                }
            }

            // Reached only after every reachable folder has been visited without a match.
            throw new ArgumentException("Haven't found the cloud model. Please check if your cloud folder is accessible and if the model exists or not.");
        }

        /// <summary>
        /// Maps a project GUID to the hub id, project id and project name. It throws
        /// ArgumentException when the management service does not yield both ids.
        /// </summary>
        internal void GetProjectInfo(string region, Guid projectGUID, out string hubId, out string projectId, out string projectName)
        {
            CollaborateUtils.JournalCollaborationStatus("CloudResourceManager.GetProjectInfo", $"starting to get project info '{projectGUID}' in region '{region}'.");

            try
            {
                // Result blocks and wraps any service failure in an AggregateException, which the
                // catch below journals and rethrows.
                var project = _smRCMMgmtServiceClient.getProjectAsync(region, projectGUID).Result;
                projectId = null;
                hubId = null;
                if (project != null && project.ExternalServices != null)
                {
                    // Only the first external-service entry is used. Its Id becomes the project
                    // id, and its Data must be a string-to-object dictionary with a "hubId" key.
                    var treesvcs = project.ExternalServices.FirstOrDefault();
                    if (treesvcs != null)
                    {
                        projectId = treesvcs.Id;
                        // If Data is a different type or has no "hubId" key, the cast or the
                        // indexer throws, and the catch journals and rethrows that exception.
                        hubId = ((Dictionary<string, object>)treesvcs.Data)["hubId"]?.ToString();
                    }
                }

                if (projectId == null || hubId == null)
                {
                    throw new ArgumentException("The project GUID is invalid for the current user. Please check if your input cloud region is correct and if your project is accessible.");
                }

                // The out values are assigned in full only on this success path. Every failing
                // path leaves by an exception.
                projectName = project.Name;

                CollaborateUtils.JournalCollaborationStatus("CloudResourceManager.GetProjectInfo", $"processing successful response for project '{projectGUID}'.");
            }
            catch (Exception e)
            {
                CollaborateUtils.JournalCollaborationStatus("CloudResourceManager.GetProjectInfo", $"exception getting project info '{projectGUID}' in region '{region}'. Exception: {e.Message}");

                throw;
            }
        }

        /// <summary>
        /// Returns the tuple described at GetModelInfoByTraverseProject. It first tries a direct
        /// management-service lookup, then falls back to traversal only for authorization failures.
        /// </summary>
        internal Tuple<string, KeyValuePair<string, string>, string, KeyValuePair<string, string>> GetModelInfo(string region, Guid projectGUID, Guid modelGUID)
        {
            CollaborateUtils.JournalCollaborationStatus("CloudResourceManager.GetModelInfo", $"starting to get item '{modelGUID}' from project '{projectGUID}' in region '{region}'.");

            try
            {
                // If SMR submission, we can directly get the target model in the top folder
                // If entitlement link workflow, we need traverse to find the target model
                GetProjectInfo(region, projectGUID, out string hubId, out string projectId, out string projectName);
                try
                {
                    // The folder is the model's ParentURN and the item is its LineageURN. Result
                    // wraps failures in an AggregateException, which is why the status is looked
                    // for on InnerException.
                    var modelInfo = _smRCMMgmtServiceClient.getModelAsync(region, projectGUID, modelGUID).Result;
                    return new Tuple<string, KeyValuePair<string, string>, string, KeyValuePair<string, string>>
                                  (hubId, new KeyValuePair<string, string>(projectId, projectName), modelInfo.ParentURN,
                                   new KeyValuePair<string, string>(modelInfo.LineageURN, modelInfo.Name));
                }
                catch (Exception ex)
                {
                    // Defaults to 500, so an exception without an HTTP response is treated as a
                    // non-authorization error and rethrown.
                    HttpStatusCode hsc = HttpStatusCode.InternalServerError;
                    if (ex.InnerException is HttpResponseException httpRespEx)
                    {
                        hsc = httpRespEx.Response.StatusCode;
                    }

                    // Only 401 and 403 lead to the traversal. Every other status ends the call
                    // with the original exception.
                    if (hsc == HttpStatusCode.Unauthorized ||
                        hsc == HttpStatusCode.Forbidden)
                    {
                        CollaborateUtils.JournalCollaborationStatus("CloudResourceManager.GetModelInfo", $"Failed to get model info, may be caused by unmatched entitlement in link workflow, is about to try with traverse mode.");
                    }
                    else
                    {
                        throw;
                    }

                }
                // Uses the hub and project ids already resolved by GetProjectInfo, so the
                // traversal does not resolve them again.
                return GetModelInfoByTraverseProject(region, hubId, projectId, projectName, modelGUID);
                
            }
            catch (Exception e)
            {
                // Prefers the inner message, because a failure from Result arrives wrapped in an
                // AggregateException. This catch also journals exceptions that GetProjectInfo
                // already journaled.
                string exMsg = e.InnerException == null ? e.Message : e.InnerException.Message;
                CollaborateUtils.JournalCollaborationStatus("CloudResourceManager.GetModelInfo", $"exception getting item '{modelGUID}' from project '{projectGUID}' in region '{region}'. Exception: {exMsg}");

                throw;
            }
        }

        /// <summary>
        /// Returns true only when the service confirms the permission. No client, an unsuccessful
        /// request or an empty permission list each give false.
        /// </summary>
        internal async Task<bool> CheckFolderPermissionsAsync(string region, string projectId, Urn folderUrn, params string[] permissions)
        {
            bool result = false;

            CollaborateUtils.JournalCollaborationStatus("CloudResourceManager.CheckFolderPermissionsAsync", $"starting to check permissions on folder '{folderUrn}': '{string.Join(",", permissions)}'.");

            try
            {
                IForgeDmClient client = _forgeDmClientProvider.GetClient(region);
                if (client == null)
                {
                    return false;
                }

                // One request covers one resource of type "folders", identified by the folder URN,
                // and carries all requested actions as RequiredActions.
                var data = new CheckPermissionAttributes()
                {
                    Extension = new CheckPermissionExtension()
                    {
                        ActionData = new PermissionCommandData()
                        {
                            RequiredActions = permissions
                        }
                    },
                    Resources = new Resource[]
                    {
                        new Resource()
                        {
                            Id = folderUrn.ToString(),
                            Type = "folders"
                        }
                    }
                };

                var request = new CheckPermissionRequest()
                {
                    ProjectId = projectId,
                    Document = new DocumentRoot<CheckPermissionAttributes>
                    {
                        Data = data
                    }
                };

                var response = client.CheckPermissionsAsync(request);
                await Task.WhenAny(response).ConfigureAwait(false);

                // Check for errors
                if (CollaborateUtils.CheckRequestSuccess("CloudResourceManager.CheckFolderPermissionsAsync", "check folder permissions", response))
                {
                    CollaborateUtils.JournalCollaborationStatus("CloudResourceManager.CheckFolderPermissionsAsync", $"processing successful response for folder '{folderUrn}'.");

                    // SingleOrDefault gives null for no entry and throws for more than one. That
                    // exception is journaled and rethrown.
                    var permission = response.Result.PermissionsData.Data.Extension.Data.Permissions.SingleOrDefault();
                    if (permission != null)
                    {
                        result = permission.HasPermission;
                    }
                }

                CollaborateUtils.JournalCollaborationStatus("CloudResourceManager.CheckFolderPermissionsAsync", $"finished checking permissions on folder '{folderUrn}'.");
            }
            catch (Exception e)
            {
                CollaborateUtils.JournalCollaborationStatus("CloudResourceManager.CheckFolderPermissionsAsync", $"exception checking permissions on folder '{folderUrn}'. Exception: {e.Message}");

                throw;
            }

            return result;
        }

        /// <summary>
        /// Decides whether this item is the model's original item rather than another item sharing
        /// its ModelGuid. The comparison is on the item Id string.
        /// </summary>
        internal bool IsModelItemOriginal(string region, C4RModelItem modelItem)
        {
            bool result = false;
            if (modelItem.OriginalItemUrn.IsNotNull())
            {
                // When OriginalItemUrn is set, the item is original exactly when its Id equals
                // that URN's string form.
                result = modelItem.Id.Equals(modelItem.OriginalItemUrn.ToString());
            }
            else
            {
                CollaborateUtils.JournalCollaborationStatus("CloudResourceManager.IsModelItemOriginal", "OriginalItemUrn was not set, original cloud model '" + modelItem.DisplayName + "' has been removed or is never published successfully!");
                try
                {
                    // Without an OriginalItemUrn, the model's LineageURN from the management
                    // service is the reference instead. A null reply leaves the result false.
                    var treeModel = _smRCMMgmtServiceClient.getModelAsync(region, modelItem.ProjectGuid, modelItem.ModelGuid).Result;
                    if (treeModel != null)
                    {
                        result = modelItem.Id.Equals(treeModel.LineageURN);
                    }
                }
                catch (AggregateException ex)
                {
                    string exMsg = ex.InnerException == null ? ex.Message : ex.InnerException.Message;
                    CollaborateUtils.JournalCollaborationStatus("CloudResourceManager.IsModelItemOriginal", $"exception getting model '{modelItem.ModelGuid}' in project '{modelItem.ProjectGuid}'. Exception: {exMsg}");
                }
            }

            return result;
        }
    }
}
