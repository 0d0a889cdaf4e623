/*
 * Fetches cloud projects and models for the running Revit version from management and model-data
 * clients chosen per region, and journals each step. Project listing turns the application's
 * version number into a single ProjectVersion filter. Model fetching is a chain: get the model,
 * replace its user list with the users who hold editing permissions, then drop the current login.
 * Failed requests give an empty list or null instead of an exception. The four constructor
 * dependencies are kept unchanged for the object's lifetime.
 */
using System.Threading.Tasks;
using System;

using Autodesk.C4R.Model.Client;
using Autodesk.Http;
using Autodesk.Management.Client;
using RevitApplication = Autodesk.Revit.ApplicationServices.ControlledApplication;
using Autodesk.Revit.Attributes;
using Autodesk.Management.Client.Entities.Projects;
using Autodesk.C4R.Model.Client.DataContracts;

namespace Autodesk.Revit.CloudWorksharing.DocumentManagement
{
    public class ManagementServiceClient
    {
        private readonly Autodesk.Revit.ApplicationServices.ControlledApplication _application;
        private readonly Shared.ICloudWorksharingClientProvider<IManagementClient> _managementClientProvider;
        private readonly Shared.ICloudWorksharingClientProvider<IModelsDataClient> _modelsDataClientProvider;
        
        private readonly ModelEditingPermissions.IModelEditingPermissionsService _modelEditingPermissionsService;
 
        /// <summary>
        /// Maps the parsed VersionNumber year to the project filter value. A parsed year outside
        /// 2015–2030 has no entry, so the indexer in getProjectsAsync throws KeyNotFoundException.
        /// </summary>
        private readonly System.Collections.Generic.IDictionary<int, Management.Client.Entities.Projects.ProjectVersion> _versions =
            new System.Collections.Generic.Dictionary<int, Management.Client.Entities.Projects.ProjectVersion>
            {
                { 2015, ProjectVersion.Revit },
                { 2016, ProjectVersion.Revit2016 },
                { 2017, ProjectVersion.Revit2017 },
                { 2018, ProjectVersion.Revit2018 },
                { 2019, ProjectVersion.Revit2019 },
                { 2020, ProjectVersion.Revit2020 },
                { 2021, ProjectVersion.Revit2021 },
                { 2022, ProjectVersion.Revit2022 },
                { 2023, ProjectVersion.Revit2023 },
                { 2024, ProjectVersion.Revit2024 },
                { 2025, ProjectVersion.Revit2025 },
                { 2026, ProjectVersion.Revit2026 },
                { 2027, ProjectVersion.Revit2027 },
                { 2028, ProjectVersion.Revit2028 },
                { 2029, ProjectVersion.Revit2029 },
                { 2030, ProjectVersion.Revit2030 },
            };

        public ManagementServiceClient(RevitApplication application,
                                       Shared.ICloudWorksharingClientProvider<IManagementClient> managementClientProvider,
                                       Shared.ICloudWorksharingClientProvider<IModelsDataClient> modelsDataClientProvider,
                                       ModelEditingPermissions.IModelEditingPermissionsService modelEditingPermissionsService)
        {
            _application = application;
            _managementClientProvider = managementClientProvider;
            _modelsDataClientProvider = modelsDataClientProvider;
            _modelEditingPermissionsService = modelEditingPermissionsService;
        }

        /// <summary>
        /// Retrieve all projects of the specified version.
        /// </summary>
        /// <param name="region"></param>
        /// <returns>
        /// ArrayList of Projects of the specified version.
        /// </returns>
        public string getProjects(string region)
        {
            // Blocks until getProjectsAsync's task is done and hands it to ServiceHelper for JSON
            // conversion.
            return ServiceHelper.getJSONFromTask(getProjectsAsync(region));
        }

        /// <summary>
        /// Runs synchronously despite the Task return type. The request is awaited through Result,
        /// and the method always returns an already-completed task.
        /// </summary>
        public Task<System.Collections.Generic.IEnumerable<Project>> getProjectsAsync(string region)
        {
            CollaborateUtils.JournalCollaborationStatus("ManagementServiceClient.getProjectsAsync", "get projects");

            // For example, "2024" parses to 2024 and selects ProjectVersion.Revit2024. A
            // non-numeric version returns an empty sequence without contacting the service.
            if (!int.TryParse(_application.VersionNumber, out var versionNumber))
            {
                CollaborateUtils.JournalCollaborationStatus("getProjectsAsync", "Failed to parse Revit version.");
                return Task.FromResult(System.Linq.Enumerable.Empty<Project>());
            }

            var ManagementClientInterface = _managementClientProvider.GetClient(region);
            // The filter set holds exactly one version, so only projects of the running Revit
            // version are requested.
            var parameters = new GetAllProjectsRequest
            {
                VersionFilter = new System.Collections.Generic.HashSet<ProjectVersion>
                {
                    _versions[versionNumber]
                }
            };

            var allProjectsTask = ManagementClientInterface.GetAllProjectsAsync(parameters);
            // Reading Result blocks the calling thread until the request finishes. An exception
            // from the request surfaces here as an AggregateException, before the success check
            // runs.
            var projects = allProjectsTask.Result.Projects;

            // When the check reports failure, the projects read above are discarded in favour of
            // an empty sequence.
            if (!CollaborateUtils.CheckRequestSuccess("ManagementServiceClient.getProjectsAsync", "get projects", allProjectsTask))
            {
                return Task.FromResult(System.Linq.Enumerable.Empty<Project>());
            }

            return Task.FromResult(projects);
        }

        public async Task<Project> getProjectAsync(string region, Guid guid)
        {
            CollaborateUtils.JournalCollaborationStatus("ManagementServiceClient.getProjectData", $"get project '{guid}' data");

            var ManagementClientInterface = _managementClientProvider.GetClient(region);

            var request = new GetProjectRequest
            {
                Id = guid
            };

            // Sends the reduced-permissions header as "true"; getModelAsync sets it the same way.
            request.Headers.Add(Constants.ReducedPermissionsHeader, "true");

            var task = ManagementClientInterface.GetProjectAsync(request);
            // ConfigureAwait(false) lets the rest of the method resume off the caller's
            // synchronization context.
            await task.ConfigureAwait(false);

            // On a reported failure, callers get null rather than an exception and must check for
            // it.
            if (!CollaborateUtils.CheckRequestSuccess("ManagementServiceClient.getProjectData", $"get project '{guid}' data", task))
                return null;

            return task.Result.Project;
        }

        /// <summary>
        /// Virtual, so subclasses can replace the whole fetch. The order of the steps matters:
        /// users are replaced first and the current login is filtered afterwards. Filtering first
        /// would let the replacement list bring the current user back.
        /// </summary>
        public virtual async Task<Model> getModelAsync(string region, Guid projectGuid, Guid modelGuid)
        {
            CollaborateUtils.JournalCollaborationStatus("ManagementServiceClient.getModelAsync", $"get model '{modelGuid}' in project '{projectGuid}'");

            var request = new GetModelRequest
            {
                ProjectId = projectGuid,
                ModelId = modelGuid
            };

            request.Headers.Add(Constants.ReducedPermissionsHeader, "true");

            var task = _modelsDataClientProvider.GetClient(region).GetModelAsync(request);
            await task.ConfigureAwait(false);

            // Passes the correlation id header along with the task. A failed check returns null
            // before any user handling runs.
            if (!CollaborateUtils.CheckRequestSuccess("ManagementServiceClient.getModelAsync", $"get model '{modelGuid}' in project '{projectGuid}'", task, request.Headers[HeaderNames.XAdsCorrelationId]))
                return null;

            var model = task.Result.Model;

            // temporary hack until NP service returns users for me.
            await addUsersWithPermissions(model, region, projectGuid).ConfigureAwait(false);

            // remove current user when sending model to BackendSrv (requirement from CollCache team)
            removeCurrentUserFromUsersInModel(model);

            return model;
        }

        /// <summary>
        /// Rebuilds Users as a new array without entries equal to the login name. For example, {a,
        /// me, b} becomes {a, b}. getLoginName is called once per element. A null Users makes
        /// Enumerable.Where throw ArgumentNullException.
        /// </summary>
        private void removeCurrentUserFromUsersInModel(Model baseModel)
        {
            baseModel.Users = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(baseModel.Users, x => !x.Equals(ServiceHelper.getLoginName())));
        }

        /// <summary>
        /// Any exception from the permissions lookup is journaled with its type and message and
        /// then dropped. In that case the model keeps the Users returned by the model service, and
        /// getModelAsync carries on.
        /// </summary>
        private async Task addUsersWithPermissions(Model model, string region, Guid projectGuid)
        {
            CollaborateUtils.JournalCollaborationStatus("ManagementServiceClient.addUsersWithPermissions",
                    $"Finding users for model {model.Id} in project {projectGuid}");
            try
            {
                var usersWithPermissions = await _modelEditingPermissionsService.GetUsersWithPermissions(region, projectGuid, model.Id).ConfigureAwait(false);

                // Replaces the existing list rather than merging with it. ToArray takes a fixed
                // snapshot of the returned sequence.
                model.Users = System.Linq.Enumerable.ToArray(usersWithPermissions);
            }
            catch (Exception e)
            {
                CollaborateUtils.JournalCollaborationStatus("ManagementServiceClient.addUsersWithPermissions",
                    "caught exception " + e.GetType().ToString() + " with message " + e.Message);
                // swallow errors. Entitlements service may not have the changes deployed yet.
            }
        }
    }
}
