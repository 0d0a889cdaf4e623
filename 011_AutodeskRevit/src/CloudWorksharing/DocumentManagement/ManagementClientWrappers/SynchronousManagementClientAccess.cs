/*
 * Gives callers blocking versions of cloud project and model queries by starting each asynchronous
 * call on an internal ManagementClientWrapper and then waiting on its Result. The wrapper is built
 * once in the constructor from the application, the cloud configuration and the region-keyed
 * client providers, and the query methods pass their region straight through to it. Errors from a
 * task surface from Result as an AggregateException. A null model is read here as absent:
 * HasModelAccess turns it into false and GetProjectAndModelName into an empty name. A model name
 * with no match gives Guid.Empty.
 */
using DataStorageClient.Exceptions;
using Autodesk.Revit;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.CloudConfiguration;
using Autodesk.Revit.CloudWorksharing.Shared;
using Autodesk.Management.Client;
using Autodesk.Management.Client.Entities.Projects;
using Autodesk.Management.Client.Entities.Users;
using Autodesk.C4R.Model.Client;
using Autodesk.C4R.Model.Client.DataContracts;
using Autodesk.Gateway.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace Autodesk.Revit.CloudWorksharing.DocumentManagement.ManagementClientWrappers
{
    public class SynchronousManagementClientAccess
        : ISynchronousManagementClientAccess
    {
        public SynchronousManagementClientAccess(ControlledApplication application, ICloudWorksharingClientProvider<IManagementClient> managementClientProvider, ICloudWorksharingClientProvider<IModelsDataClient>  modelsDataClientProvider, ICloudConfigurationProvider cloudConfigurationProvider)
        {
            _managementClientWrapper = new ManagementClientWrapper(application, cloudConfigurationProvider, managementClientProvider, modelsDataClientProvider);
        }

        /// <summary>
        /// Only reports whether any local network interface is up; it does not contact the cloud
        /// service.
        /// </summary>
        public bool IsNetworkAvailable()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// Helper method to check wherther the model is existed in the RCM projects database.
        /// </summary>
        /// <param name="projectId">Project id.</param>
        /// <param name="modelId">Model id.</param>
        public bool HasModelAccess(string region, Guid projectId, Guid modelId)
        {
            // Empty identifiers are rejected before any service call is made.
            if (Guid.Empty == projectId || Guid.Empty == modelId)
            {
                return false;
            }

            Task<IModel> modelTask = _managementClientWrapper.GetModelAsync(region, projectId, modelId);
            // Blocks until the lookup completes; a null model counts as no access.
            IModel serviceModel = modelTask.Result;

            return (null != serviceModel);
        }

        public IProject AddProject( string region, IProject project)
        {
            Task<IProject> createTask = _managementClientWrapper.AddProjectAsync(region, project);
            return createTask.Result;
        }

        public IEnumerable<IProject> GetProjects(string region)
        {
            Task<IEnumerable<IProject>> accountTask = _managementClientWrapper.GetProjectsAsync(region);
            return accountTask.Result;
        }

        public IProject GetProject(string region, Guid projectId)
        {
            Task<IProject> projectTask = _managementClientWrapper.GetProjectAsync(region, projectId);
            return projectTask.Result;
        }

        public int GetProjectVersion(string region, Guid projectId)
        {
            Task<IProject> projectTask = _managementClientWrapper.GetProjectAsync(region, projectId);
            IProject serviceProject = projectTask.Result;
            // Returns the project's version as an integer, which GetStringFromProjectVersion can
            // turn back into a year string.
            return serviceProject.Version;
        }

        public Guid GetModelId(string region, Guid projectId, string modelName)
        {
            Task<IEnumerable<IModel>> accountTask = _managementClientWrapper.GetModelsAsync(region, projectId);
            IEnumerable<IModel> models = accountTask.Result;
            // Names are compared exactly and case-sensitively; with no match FirstOrDefault yields
            // Guid.Empty, and when names repeat the first model listed wins.
            return models.Where(m => m.Name == modelName).Select(m => m.Id).FirstOrDefault();
        }

        public void GetHubIdAndProjectId(string region, Guid projectGUID, out string hubId, out string projectId)
        {
            // Out values are set to empty first; after the lookup they become null if the project
            // or its first external service is missing.
            hubId = "";
            projectId = "";

            Task<IProject> projectTask = _managementClientWrapper.GetProjectAsync(region, projectGUID);
            IProject serviceProject = projectTask.Result;
            // Both values come from the first external service only, with hubId read from that
            // service's Data under the "hubId" key.
            projectId = serviceProject?.ExternalServices.FirstOrDefault()?.Id;
            hubId = serviceProject?.ExternalServices.FirstOrDefault()?.Data["hubId"]?.ToString();
        }

        public void GetProjectAndModelName(string region, Guid projectId, Guid modelId, out string projectName, out string modelName)
        {
            projectName = "";
            modelName = "";

            // Both requests start before either Result is read, so the two service calls run
            // concurrently.
            Task<IProject> projectTask = _managementClientWrapper.GetProjectAsync(region, projectId);
            Task<IModel> modelTask = _managementClientWrapper.GetModelAsync(region, projectId, modelId);

            IProject serviceProject = projectTask.Result;
            projectName = serviceProject.Name;

            IModel serviceModel = modelTask.Result;
            // A null model gives an empty model name.
            modelName = (null != serviceModel) ? serviceModel.Name : "";
        }

        public IEnumerable<IModel> GetModels(string region, Guid projectId)
        {
            Task<IEnumerable<IModel>> accountTask = _managementClientWrapper.GetModelsAsync(region, projectId);
            return accountTask.Result;
        }

        public string GetProjectName(string region, Guid projectId)
        {
            Task<IProject> projectTask = _managementClientWrapper.GetProjectAsync(region, projectId);
            IProject serviceProject = projectTask.Result;
            return serviceProject.Name;
        }

        /// <summary>
        /// Passes straight through to the static inverse year map, so an unknown value throws
        /// KeyNotFoundException there.
        /// </summary>
        public string GetStringFromProjectVersion(int version)
        {
            return ManagementClientInterface.GetStringFromProjectVersion(version);
        }

        private readonly ManagementClientWrapper _managementClientWrapper;
    }
}
