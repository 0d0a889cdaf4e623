/*
 * Converts calls to the project-management and models-data cloud clients into tasks that yield
 * this module's own IProject, IModel and Entitlements types. Each instance method gets a client
 * for the given region from a provider and starts the service call. A continuation then journals
 * cancellation or faults through CheckTaskResult and maps the response with the shared static
 * AutoMapper instance built in the static constructor. A static ProjectVersion, set from a product
 * string by AddProductInformation or GetProjectVersion, is stamped onto every project that
 * AddProjectAsync creates. Year strings and ProjectVersion values are mapped both ways.
 */
using Autodesk.Revit.DB.Collaborate;
using Autodesk.Revit.CloudWorksharing.Shared;
using Autodesk.Management.Client;
using Autodesk.Management.Client.Entities.Projects;
using Autodesk.Management.Client.Entities.Users;
using Autodesk.C4R.Model.Client;
using Autodesk.C4R.Model.Client.DataContracts;
using Autodesk.Gateway.Client;
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Autodesk.Revit.CloudWorksharing.DocumentManagement.ManagementClientWrappers
{
    public class ManagementClientInterface
    {
        /// <summary>
        /// Shared by every instance and filled by the static constructor before any member runs; it
        /// changes only if a caller assigns a different mapper.
        /// </summary>
        public static IMapper Mapper { get; set; }

        /// <summary>
        /// Process-wide version stamped onto new projects; it starts at GenericAC and changes
        /// whenever GetProjectVersion finds a match, so the last product string that matched wins.
        /// </summary>
        public static ProjectVersion Version { get; set; } = ProjectVersion.GenericAC;

        /// <summary>
        /// Year keys searched for as substrings of a product string; each key and each value occurs
        /// once, which the reverse map below relies on.
        /// </summary>
        private static Dictionary<string, ProjectVersion> _versionMap = new Dictionary<string, ProjectVersion>
            {
                {"2015", ProjectVersion.GenericAC},
                {"2016", ProjectVersion.Factory},
                {"2017", ProjectVersion.Clockwork},
                {"2018", ProjectVersion.Clockwork2},
                {"2019", ProjectVersion.Flex},
                {"2020", ProjectVersion.Flex2},
                {"2021", ProjectVersion.Value1},
                {"2022", ProjectVersion.Value2},
                {"2023", ProjectVersion.Value3},
                {"2024", ProjectVersion.Value4},
                {"2025", ProjectVersion.Value5},
                {"2026", ProjectVersion.Value11},
                {"2027", ProjectVersion.Value12},
                {"2028", ProjectVersion.Value13},
                {"2029", ProjectVersion.Value14},
                {"2030", ProjectVersion.Value15},
            };

        /// <summary>
        /// Inverse lookup built during type initialization, so Flex maps back to "2019";
        /// ToDictionary would throw there if two years shared one ProjectVersion.
        /// </summary>
        private static Dictionary<ProjectVersion, string> _versionStringMap = _versionMap.ToDictionary(kp => kp.Value, kp => kp.Key);

        /// <summary>
        /// Registers mappings in both directions for external services, projects and models, so
        /// Map&lt;IProject&gt;(project) and the reverse both resolve with no further configuration.
        /// </summary>
        static ManagementClientInterface()
        {
            var config = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<ExternalService, IExternalService>();
                cfg.CreateMap<IExternalService, ExternalService>();
                cfg.CreateMap<Project, IProject>();
                cfg.CreateMap<IProject, Project>();
                cfg.CreateMap<Model, IModel>();
                cfg.CreateMap<IModel, Model>();
            });
            Mapper = new Mapper(config);
        }

        /// <summary>
        /// Stores the region-keyed providers; no client is obtained until a method asks for one
        /// with a region.
        /// </summary>
        public ManagementClientInterface(ICloudWorksharingClientProvider<Autodesk.Management.Client.IManagementClient> managementClientProvider, ICloudWorksharingClientProvider<Autodesk.C4R.Model.Client.IModelsDataClient> modelsDataClientProvider)
        {
            _managementClientProvider = managementClientProvider;
            _modelsDataClientProvider = modelsDataClientProvider;
        }

        /// <summary>
        /// The name argument is what gets searched for a year: a name containing "2017" sets
        /// Version to Clockwork, and a name with no known year leaves Version as it was.
        /// </summary>
        public static void AddProductInformation(string name, string version)
        {
            // Update the version as needed by the cloud service, given what is
            // passed in by REX (i.e. "2017")
            Version = GetProjectVersion(name);
        }

        /// <summary>
        /// Only journals a canceled or faulted task and returns normally; the continuations then
        /// read t.Result, which throws an AggregateException for a faulted or canceled task, so the
        /// failure still reaches the awaiting caller.
        /// </summary>
        private static void CheckTaskResult(string taskName, Task serviceTask)
        {
            if (serviceTask.IsCanceled)
            {
                CollaborateUtils.JournalCollaborationStatus(taskName, taskName + " has been canceled.");
                return;
            }

            if (serviceTask.IsFaulted)
            {
                CollaborateUtils.JournalCollaborationException(taskName, "", serviceTask.Exception);
            }
        }

        /// <summary>
        /// Mapping runs inside the ContinueWith continuation, and ConfigureAwait(false) lets the
        /// await resume without returning to the caller's synchronization context.
        /// </summary>
        public async Task<IEnumerable<IProject>> GetProjectsAsync(GetAllProjectsRequest request, string region)
        {
            IManagementClient client = _managementClientProvider.GetClient(region);
            return await client.GetAllProjectsAsync(request)
                                                    .ContinueWith(t =>
                                                    {
                                                        CheckTaskResult("ManagementClientInterface.GetProjectsAsync", t);

                                                        List<IProject> projects = new List<IProject>();

                                                        // Each service Project becomes a new IProject
                                                        // through the shared Mapper; an empty Projects list
                                                        // gives an empty result.
                                                        foreach (Project project in t.Result.Projects)
                                                        {
                                                            projects.Add(Mapper.Map<IProject>(project));
                                                        }

                                                        return projects;
                                                    }).ConfigureAwait(false);
        }

        public async Task<IProject> GetProjectAsync(GetProjectRequest request, string region)
        {
            IManagementClient client = _managementClientProvider.GetClient(region);
            return await client.GetProjectAsync(request)
                                        .ContinueWith(t =>
                                        {
                                            CheckTaskResult("ManagementClientInterface.GetProjectAsync", t);

                                            return Mapper.Map<IProject>(t.Result.Project);
                                        }).ConfigureAwait(false);
        }

        public async Task<IProject> AddProjectAsync(CreateProjectRequest request, string region)
        {
            IManagementClient client = _managementClientProvider.GetClient(region);
            // Apply the version information for the request.
            request.Project.Version = Version;

            return await client.CreateProjectAsync(request)
                                        .ContinueWith(t =>
                                        {
                                            CheckTaskResult("ManagementClientInterface.AddProjectAsync", t);

                                            return Mapper.Map<IProject>(t.Result.Project);
                                        }).ConfigureAwait(false);
        }

        public async Task<IEnumerable<IModel>> GetModelsAsync(GetAllModelsRequest request, string region)
        {
            return await _modelsDataClientProvider.GetClient(region).GetAllModelsAsync(request)
                                                                    .ContinueWith(t =>
                                                                    {
                                                                        CheckTaskResult("ManagementClientInterface.GetModelsAsync", t);

                                                                        List<IModel> models = new List<IModel>();

                                                                        GetAllModelsResponse response = t.Result;
                                                                        // Only a failed 404 is treated as "no models" and
                                                                        // returns an empty list; any other failed response
                                                                        // falls through to reading Models.
                                                                        if (!response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.NotFound)
                                                                        {
                                                                            return models;
                                                                        }

                                                                        IEnumerable<Model> serviceModels = response.Models;
                                                                        foreach (Model model in serviceModels)
                                                                        {
                                                                            models.Add(Mapper.Map<IModel>(model));
                                                                        }

                                                                        return models;
                                                                    }).ConfigureAwait(false);
        }

        public async Task<IModel> GetModelAsync(GetModelRequest request, string region)
        {
            return await _modelsDataClientProvider.GetClient(region).GetModelAsync(request)
                                                                    .ContinueWith(t =>
                                                                    {
                                                                        CheckTaskResult("ManagementClientInterface.GetModelAsync", t);

                                                                        GetModelResponse response = t.Result;
                                                                        if (!response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.NotFound)
                                                                        {
                                                                            // A model the service reports as not found gives
                                                                            // null instead of an exception.
                                                                            return default;
                                                                        }

                                                                        Model serviceModel = t.Result.Model;

                                                                        IModel model = Mapper.Map<IModel>(serviceModel);

                                                                        return model;
                                                                    }).ConfigureAwait(false);
        }

        /// <summary>
        /// Combines the two authorization flags from the user response: both true gives Skyscraper
        /// | SingleUserCloudModels, and neither gives None.
        /// </summary>
        public async Task<Entitlements> GetEntitlementsAsync(GetUserRequest request, string region)
        {
            IManagementClient client = _managementClientProvider.GetClient(region);
            return await client.GetUserAsync(request)
                                            .ContinueWith(t =>
                                            {
                                                CheckTaskResult("ManagementClientInterface.GetUserAsync", t);

                                                Entitlements entitlements = Entitlements.None;
                                            if (t.Result.IsAuthorized)
                                                entitlements |= Entitlements.Skyscraper;

                                            if (t.Result.IsAuthorizedWithSingleUserCloudModels)
                                                entitlements |= Entitlements.SingleUserCloudModels;

                                            return entitlements;
                                            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the value of a year key found anywhere in the string, compared with the current
        /// culture ignoring case, and also stores it in Version. For example, "Autodesk Revit 2019"
        /// contains "2019" and returns Flex. A string with no known year returns GenericAC and
        /// leaves Version unchanged.
        /// </summary>
        public static ProjectVersion GetProjectVersion(string version)
        {
            // Default (if this version is unknown).
            ProjectVersion retVal = ProjectVersion.GenericAC;

            // Search through our known list
            foreach (var entry in _versionMap)
            {
                if (version.IndexOf(entry.Key, StringComparison.CurrentCultureIgnoreCase) != -1)
                {
                    retVal = entry.Value;
                    Version = retVal; //Set at this point.
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Casts the raw integer to ProjectVersion and looks it up in the inverse map; a value that
        /// is not in the year table throws KeyNotFoundException.
        /// </summary>
        public static string GetStringFromProjectVersion(int version) => _versionStringMap[(ProjectVersion)version];

        private readonly ICloudWorksharingClientProvider<IManagementClient> _managementClientProvider;
        private readonly ICloudWorksharingClientProvider<IModelsDataClient> _modelsDataClientProvider;
    }
}
