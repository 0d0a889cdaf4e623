/*
 * Serves Revit's built-in cloud external service by answering cloud queries and actions through a
 * resource manager, a management client and per-region versioning clients, all held in read-only
 * fields set once in the constructor. Most public methods block on asynchronous calls, journal any
 * failure with CollaborateUtils and rethrow it, while PublishModel journals failures and does not
 * rethrow them. Project registration runs through one private helper. Execute passes a
 * caller-filled CloudProjectInfo straight to it, whereas
 * GetProjectInfoFromFolderLocationInformation first resolves the hub, region, project ID and name
 * and writes them into the same object. The helper then writes the registered project's GUID and
 * version back into that object.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.CloudConfiguration;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.C4R.Versioning.Client;
using Autodesk.C4R.Versioning.Client.Requests;
using Autodesk.Gateway.Client.Entities.Generic;
using Autodesk.Revit.CloudWorksharing.Shared;
using Autodesk.Revit.CloudWorksharing.DocumentManagement.ManagementClientWrappers;

namespace Autodesk.Revit.CloudWorksharing.DocumentManagement
{
    internal class CloudExternalServer : ICloudExternalServer, IExternalServer
    {
        /// <summary>
        /// Supplies the Revit version number for project registration and the extended API service
        /// that GetRegions reads the cloud configuration from.
        /// </summary>
        private readonly ControlledApplication _controlledApplication;
        /// <summary>
        /// Source of hubs, projects, folder contents, permissions and model lookups; most read
        /// methods here only convert or filter its results.
        /// </summary>
        private readonly CloudResourceManager m_cloudResourceManager;
        /// <summary>
        /// Used only to register the cloud project in GetProjectInfoFromHubProjectId.
        /// </summary>
        private readonly ISynchronousManagementClientAccess _synchronousManagementClientAccess;
        /// <summary>
        /// Hands out a versioning client per region; PublishModel asks for the one matching the
        /// document's cloud region.
        /// </summary>
        private readonly ICloudWorksharingClientProvider<IVersioningClient> _versioningClientProvider;

        /// <summary>
        /// Given to a CancellationTokenSource so the publish request's token cancels 5 seconds
        /// after it is created.
        /// </summary>
        private const int _InitializationPublishWaitingTime = 5000; // milliseconds

        public CloudExternalServer(ControlledApplication application, CloudResourceManager cloudResourceManager, 
            ISynchronousManagementClientAccess synchronousManagementClientAccess, 
            ICloudWorksharingClientProvider<IVersioningClient> versioningClientProvider)
        {
            _controlledApplication = application;
            m_cloudResourceManager = cloudResourceManager;
            _synchronousManagementClientAccess = synchronousManagementClientAccess;
            _versioningClientProvider = versioningClientProvider;
        }

        #region IExternalServer Interface
        /// <summary>
        /// Returns the same fixed GUID on every call, so the server is identified consistently to
        /// the external service.
        /// </summary>
        public Guid GetServerId()
        {
            return new Guid("31EBE9DA-AA3F-430D-A83F-FED6F1089070");
        }

        public ExternalServiceId GetServiceId()
        {
            return Autodesk.Revit.DB.ExternalService.ExternalServices.BuiltInExternalServices.CloudExternalService;
        }

        public string GetName()
        {
            return "CloudExternalServer";
        }

        public string GetDescription()
        {
            return "Provides cloud model information for CloudExternalService.";
        }

        public string GetVendorId()
        {
            return "JALRANIX";
        }
        #endregion

        #region ICloudExternalServer Interface
        /// <summary>
        /// Returns silently when data is null or lacks a hub or project ID; the helper also reads
        /// Region and ProjectName, which are not checked here.
        /// </summary>
        public void Execute(CloudProjectInfo data)
        {
            if (data == null || String.IsNullOrEmpty(data.HubId) || String.IsNullOrEmpty(data.ProjectId))
                return;
            
            GetProjectInfoFromHubProjectId(data);
        }

        /// <summary>
        /// Requests a publish of the model's latest version without its links and records the
        /// outcome in the journal; failures are logged, not thrown.
        /// </summary>
        public void PublishModel(Document document, ModelPath modelPath)
        {
            // An empty model GUID means the path names no cloud model, so no request is sent.
            if (Guid.Empty == modelPath.GetModelGUID())
            {
                CollaborateUtils.JournalCollaborationStatus("PublishModel", "Invalid model guid.");
                return;
            }

            var modelGuid = modelPath.GetModelGUID();
            var projectGuid = modelPath.GetProjectGUID();
            try
            {
                // The region comes from the document rather than from modelPath, and it selects
                // the versioning client.
                var region = document.GetCloudModelPath().Region;

                CollaborateUtils.JournalCollaborationStatus("PublishModel", "Start publishing model " + modelGuid);
                var versioningClient = _versioningClientProvider.GetClient(region);
                // DryRunOnly false makes this a real publish, and the fresh RequestId gives each
                // call its own identifier.
                var request = new PublishModelLatestVersionWithoutLinksRequest
                {
                    DryRunOnly = false,
                    ModelId = modelGuid,
                    ProjectId = projectGuid,
                    RequestId = Guid.NewGuid().ToString(),
                };

                var waitingTask = new System.Threading.CancellationTokenSource(_InitializationPublishWaitingTime).Token;
                
                // Blocks the calling thread until the server answers; the token bounds the wait
                // only if the client honors it.
                var publishResponse = versioningClient.PublishModelLatestVersionWithoutLinks(request, waitingTask).Result;

                // A response without a body is journaled as a failure instead of being raised.
                if (publishResponse.Body != null)
                {
                    CollaborateUtils.JournalCollaborationStatus("PublishModel", "Publish request is accepted by server, status is " + publishResponse.Body.Status.ToString());
                }
                else
                {
                    CollaborateUtils.JournalCollaborationStatus("PublishModel", "Published model " + modelGuid + " failed.");
                }
            }
            catch (AggregateException exception)
            {
                // Task.Result wraps failures in an AggregateException, so the inner exception
                // carries the meaningful message.
                CollaborateUtils.JournalCollaborationStatus("PublishModel", "Published model " + modelGuid + " failed due to " + exception.InnerException.Message);
            }
            catch (Exception exception)
            {
                CollaborateUtils.JournalCollaborationStatus("PublishModel", "Published model " + modelGuid + " failed due to " + exception.Message);
            }
        }

        /// <summary>
        /// Returns true at the first hub whose ID begins with "b.", and false when there are no
        /// hubs or GetHubs returns null; lookup errors are journaled and rethrown.
        /// </summary>
        public bool HasBIM360Accounts()
        {
            try
            {
                var hubs = m_cloudResourceManager.GetHubs(null);
                if (hubs != null)
                {
                    foreach (var hub in hubs)
                    {
                        if (hub.Id.StartsWith("b."))
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CollaborateUtils.JournalCollaborationStatus("CloudExternalServer.HasBIM360Accouns", e.InnerException?.Message ?? e.Message);
                throw;
            }
            return false;
        }

        public bool EnsureGatewayClientInitialized()
        {
            // Blocks until the resource manager's asynchronous initialization completes, then
            // returns its result.
            return m_cloudResourceManager.EnsureGatewayClientInitializedAsync().Result;
        }

        /// <summary>
        /// Registers the project described by data and writes its GUID and version back into data.
        /// For example, if Revit maps to project version 3, a returned project of version 3 fills
        /// data. A null project or a project of version 2 throws, is journaled and is rethrown, and
        /// data stays unchanged.
        /// </summary>
        private void GetProjectInfoFromHubProjectId(CloudProjectInfo data)
        {
            // Converts the running Revit version number to the management service's project
            // version; the same value is compared with the service's answer below.
            var revitProjectVersion = (int)ManagementClientInterface.GetProjectVersion(_controlledApplication.VersionNumber);
            var projectForAdd = new IProject()
            {
                Name = data.ProjectName,
                Version = revitProjectVersion,
                ExternalServices = new List<IExternalService>
                {
                    new IExternalService()
                    {
                        // The hub-scoped project ID becomes the external service ID, and the hub
                        // ID travels in Data under Constants.ExternalServicesHubId.
                        Id = data.ProjectId,
                        Name = "ForgeDm",
                        Data = new Dictionary<string, dynamic>
                        {
                            {Constants.ExternalServicesHubId, data.HubId}
                        },
                    },
                }
            };
            try
            {
                // Uses data.Region, so callers must set it first;
                // GetProjectInfoFromFolderLocationInformation takes it from the matched hub.
                var project = _synchronousManagementClientAccess.AddProject(data.Region, projectForAdd);
                if (project == null || project.Version != revitProjectVersion)
                    throw new Autodesk.Revit.Exceptions.InvalidOperationException("The cloud project version is not consistent with current release of Revit.");
                
                data.ProjectGuid = project.Id;
                data.ProjectVersion = project.Version;
            }
            catch(Exception ex)
            {
                CollaborateUtils.JournalCollaborationStatus("GetProjectGuid", "Failed to add cloud project due to " + ex.Message);

                throw;
            }
        }

        /// <summary>
        /// Checks that accountId names a hub the user can access and that projectId names a project
        /// in that hub, fills data, then registers the project. Any failure, including the two
        /// ArgumentExceptions, is journaled and rethrown.
        /// </summary>
        public void GetProjectInfoFromFolderLocationInformation(string accountId, string projectId, CloudProjectInfo data)
        {
            try
            {
                var hubs = m_cloudResourceManager.GetHubs(null); // to retrieve all hubs user can access
                // The hub is matched by exact ID, and its region is then used to list its
                // projects.
                var targetHub = hubs.FirstOrDefault(h => h.Id == accountId);
                if(targetHub == null)
                {
                    throw new ArgumentException("The account Id is invalid for the current user.");
                }

                var projects = m_cloudResourceManager.GetProjects(accountId, targetHub.Region);
                var targetProject = projects.FirstOrDefault(p => p.Id == projectId);
                if(targetProject == null)
                {
                    throw new ArgumentException("The project id is invalid for the given account.");
                }

                // These four values are what GetProjectInfoFromHubProjectId reads, so they must be
                // set before that call.
                data.HubId = targetHub.Id;
                data.Region = targetHub.Region;
                data.ProjectId = targetProject.Id;
                data.ProjectName = targetProject.Name;
                
                GetProjectInfoFromHubProjectId(data);
            }
            catch (Exception ex)
            {
                CollaborateUtils.JournalCollaborationException(
                    "GetProjectInfoFromFolderLocationInformation",
                    "Invalid cloud ids.",
                    ex);
                throw;
            }
        }

        /// <summary>
        /// Returns ModelGuid and ProjectGuid entries for the named model, or an empty dictionary in
        /// several cases: the folder has no contents, permission is missing, the project is a team
        /// project, or no model matches.
        /// </summary>
        public IDictionary<string, string> GetCloudGUIDsByCloudModelInfo(string region, string projectId,
            string folderId, string modelName)
        {
            try
            {
                IDictionary<string, string> result = new Dictionary<string, string>();
                var folderUrn = Autodesk.Extensions.Urn.FromString(folderId);
                var currentFolderContents = m_cloudResourceManager.GetFolderContentsAsync(region, projectId, folderUrn,true);
                // Team projects skip the read and create permission check and count as permitted;
                // the listing and the check run concurrently.
                var projectPermission = m_cloudResourceManager.IsTeamProject(projectId) ? Task.FromResult(true) : m_cloudResourceManager.CheckFolderPermissionsAsync(region, projectId, folderUrn, new[] { "read", "create" }); 
                // Waits for both tasks, so their Result properties below no longer block.
                Task.WhenAll(currentFolderContents, projectPermission).GetAwaiter().GetResult();
                if (currentFolderContents.Result != null && projectPermission.Result == true)
                {
                    var items = m_cloudResourceManager.GetItems(currentFolderContents.Result, sorted: true);
                    if (!m_cloudResourceManager.IsTeamProject(projectId))
                    {
                        // In the case that multiple cloud models with the same name exist, we'll use
                        // the most recently created one.
                        for (var i = items.Count - 1; i >= 0; i--)
                        {
                            // Scanning the sorted list from the end picks the last match. For
                            // example, items Hall, Office, Hall with modelName Hall yield the
                            // second Hall's GUIDs. Names must match exactly, case included.
                            var item = items[i];
                            var model = item as C4RModelItem;
                            if (model == null || model.DisplayName != modelName)
                                continue;

                            result.Add("ModelGuid",model.ModelGuid.ToString());
                            result.Add("ProjectGuid",model.ProjectGuid.ToString());
                            // Stopping at the first match also keeps Add from throwing on a
                            // duplicate key.
                            break;
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                CollaborateUtils.JournalCollaborationException(
                    "GetModelGuidFromProjectIdFolderIdModelName",
                    "Invalid cloud ids.",
                    ex);
                throw;
            }
        }

        /// <summary>
        /// True only when TryFromString yields a value for the string.
        /// </summary>
        public bool IsValidUrn(string uri)
        {
            return Autodesk.Extensions.Urn.TryFromString(uri).HasValue;
        }

        /// <summary>
        /// Resolves a model's hub, project, folder and model identifiers either by direct lookup
        /// or, when forceToTraverse is true, by finding the project from its GUID and then walking
        /// it for the model.
        /// </summary>
        public void GetCloudModelInfo(bool forceToTraverse, string region, Guid projectGUID, Guid modelGUID, 
            out string hubId, out string projectId, out string projectName, out string folderUrn, out string modelUrn, out string modelName)
        {
            try
            {
                if (forceToTraverse)
                {
                    // The hub and project found here feed the traversal, which returns them again
                    // together with the folder and model values.
                    m_cloudResourceManager.GetProjectInfo(region, projectGUID, out hubId, out projectId, out projectName);
                    (hubId, (projectId, projectName), folderUrn, (modelUrn, modelName)) = m_cloudResourceManager.GetModelInfoByTraverseProject(region, hubId, projectId,
                        projectName, modelGUID);
                }
                else
                {
                    (hubId, (projectId, projectName), folderUrn, (modelUrn, modelName)) =
                        m_cloudResourceManager.GetModelInfo(region, projectGUID, modelGUID);
                }
            }
            catch (Exception ex)
            {
                CollaborateUtils.JournalCollaborationStatus("CloudExternalServer.GetCloudModelInfo",
                    ex.InnerException?.Message ?? ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Copies each hub's ID, name and region into Revit's CloudHub, keeping the manager's
        /// order.
        /// </summary>
        public IList<Autodesk.Revit.DB.ForgeDM.CloudHub> GetHubs()
        {
            try
            {
                IList<Autodesk.Revit.DB.ForgeDM.CloudHub> cloudHubs = new List<Autodesk.Revit.DB.ForgeDM.CloudHub>();
                var hubs = m_cloudResourceManager.GetHubs(null); // to retrieve all hubs user can access
                foreach (var hub in hubs)
                {
                    Autodesk.Revit.DB.ForgeDM.CloudHub cloudHub = new Autodesk.Revit.DB.ForgeDM.CloudHub(hub.Id, hub.Name, hub.Region);
                    cloudHubs.Add(cloudHub);
                }
                return cloudHubs;
            }
            catch (Exception ex)
            {
                CollaborateUtils.JournalCollaborationStatus("CloudExternalServer.GetHubs", ex.InnerException?.Message ?? ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Converts each project of the hub into a CloudProject with its ID, name and GUID; an
        /// empty source gives an empty list.
        /// </summary>
        public IList<Autodesk.Revit.DB.ForgeDM.CloudProject> GetProjects(string hubId, string region) 
        {
            try
            {
                var projects = m_cloudResourceManager.GetProjects(hubId, region);
                IList<Autodesk.Revit.DB.ForgeDM.CloudProject> cloudProjects = new List<Autodesk.Revit.DB.ForgeDM.CloudProject>();
                foreach (var project in projects)
                {
                    Autodesk.Revit.DB.ForgeDM.CloudProject cloudProject = new Autodesk.Revit.DB.ForgeDM.CloudProject(project.Id, project.Name, project.Guid);
                    cloudProjects.Add(cloudProject);
                }

                return cloudProjects;
            }
            catch (Exception ex)
            {
                CollaborateUtils.JournalCollaborationStatus("CloudExternalServer.GetProjects", ex.InnerException?.Message ?? ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Lists region names from the cloud configuration's geomap in their original order; a null
        /// configuration gives an empty list.
        /// </summary>
        public IList<string> GetRegions()
        {
            try
            {
                var cloudConfigurationProvider = _controlledApplication.GetExtendedApiService<ICloudConfigurationProvider>();
                var result = cloudConfigurationProvider.GetRevitConfigurationAsync().Result;
                if (result == null)
                {
                    return new List<string>();
                }
                // GLOBAL, FEDRAMP and APAC are dropped, so a geomap of US, EMEA and GLOBAL returns
                // US and EMEA.
                var regions = result.Rcm.Geomap.Select(geomap => geomap.Name).Where(name => (name != "GLOBAL" && name != "FEDRAMP" && name != "APAC"));
                return regions.ToList();
            }
            catch (Exception ex)
            {
                CollaborateUtils.JournalCollaborationStatus("CloudExternalServer.GetRegions", ex.InnerException?.Message ?? ex.Message);
                throw;
            }
        }
        #endregion
    }
}
