/*
 * Resolves a slash-separated browse path into lists of cloud resources by going down from hubs to
 * projects to folders, asking the cloud resource manager at each level. Every path is first split
 * into names. The first name is a hub id, the second a project name, and any further ones are
 * folder names, each looked up in the listing of the level above. The hub list and each hub's
 * project list are fetched once and cached until SetUp or TearDown clears them, while folder
 * contents are fetched again on every call. Each returned resource is built with its parent, so a
 * folder resource reaches its project and hub.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Extensions;
using Autodesk.Gateway.Client.Entities.Generic;
using Autodesk.Revit.DB.Collaborate.Entities;

namespace Autodesk.Revit.CloudWorksharing.DocumentManagement.Link
{
    /// <summary>
    /// Walks the cloud resource tree along a browse path "/hubId/project name/folder name/...": the
    /// root lists hubs, a hub its projects, a project its top folders, a folder its folders and models.
    /// Hubs and projects are kept between calls from SetUp to TearDown.
    /// </summary>
    internal class CloudResourceNavigationHelper
    {
        private readonly CloudResourceManager _cloudResourceManager;
        private readonly ISynchronousManagementClientAccess _synchronousManagementClientAccess;
        private readonly bool _includeSingleUserModels;
        /// <summary>
        /// Null until first needed; Hubs fills it and SetUp sets it back to null, so the next
        /// access fetches the hubs again.
        /// </summary>
        private List<Hub> _hubs;
        /// <summary>
        /// Keyed by hub id; an entry stays until SetUp clears the dictionary, whatever changes on
        /// the server in between.
        /// </summary>
        private readonly Dictionary<string, List<Project>> _projectsByHub = new Dictionary<string, List<Project>>();

        public CloudResourceNavigationHelper(CloudResourceManager cloudResourceManager, ISynchronousManagementClientAccess synchronousManagementClientAccess, bool includeSingleUserModels)
        {
            _cloudResourceManager = cloudResourceManager;
            _synchronousManagementClientAccess = synchronousManagementClientAccess;
            _includeSingleUserModels = includeSingleUserModels;
        }

        public void SetUp()
        {
            _hubs = null;
            _projectsByHub.Clear();
        }

        public void TearDown()
        {
            SetUp();
        }

        /// <summary>
        /// The kind of resource a browse path (without its hub) names: no name is the root, one name a
        /// project, more a folder.
        /// </summary>
        public CloudResourceType Initialize(string folderPath)
        {
            // Example: "/h1/Proj/A" splits into three names and gives Folder; null, "" and "/"
            // give no names and so Root.
            switch (Split(folderPath).Length)
            {
                case 0: return CloudResourceType.Root;
                case 1: return CloudResourceType.Project;
                default: return CloudResourceType.Folder;
            }
        }

        public IProject GetProject(string region, Guid projectGuid)
        {
            return _synchronousManagementClientAccess.GetProject(region, projectGuid);
        }

        public List<HubResource> GetHubResources(string folderPath)
        {
            return Hubs().Select(hub => new HubResource(hub)).ToList();
        }

        /// <summary>The projects of the hub that the path "/hubId" names.</summary>
        public List<ProjectResource> GetProjectResources(string folderPath)
        {
            var hub = FindHub(Split(folderPath)[0]);
            var hubResource = new HubResource(hub);
            return Projects(hub).Select(project => new ProjectResource(hubResource, project)).ToList();
        }

        /// <summary>The top folders (or, in a team hub, the root folder's contents) of the project that "/hubId/project name" names.</summary>
        public List<FolderContentResource> GetTopFolderContentResources(string folderPath)
        {
            var projectResource = FindProject(Split(folderPath));
            var hub = projectResource.GetHub();
            var project = projectResource.GetProject();
            Urn rootFolderUrn = null;
            // A team hub's project is listed through its one top folder, whose id becomes the root
            // urn; Single throws unless exactly one top folder comes back. For other hubs the urn
            // stays null.
            if (_cloudResourceManager.IsTeamHub(hub.Id))
            {
                rootFolderUrn = Urn.FromString(_cloudResourceManager.GetTopFolders(hub.Id, hub.Region, project.Id).Single().Id);
            }
            var contents = _cloudResourceManager.GetTopFolderContents(hub.Id, hub.Region, project.Id, rootFolderUrn);
            return ToResources(projectResource, contents);
        }

        /// <summary>The folders and models of the folder that "/hubId/project name/folder/..." names.</summary>
        public List<FolderContentResource> GetFolderContentResources(string folderPath)
        {
            var names = Split(folderPath);
            // The first two names, hub id and project name, locate the project; each later name
            // goes one folder level deeper.
            var projectResource = FindProject(names.Take(2).ToArray());
            var hub = projectResource.GetHub();
            var project = projectResource.GetProject();
            CloudResource parent = projectResource;
            var contents = ToResources(parent, _cloudResourceManager.GetTopFolderContents(hub.Id, hub.Region, project.Id,
                _cloudResourceManager.IsTeamHub(hub.Id) ? Urn.FromString(_cloudResourceManager.GetTopFolders(hub.Id, hub.Region, project.Id).Single().Id) : null));
            // Example: for "/h1/Proj/A/B", A is looked up in Proj's top contents, then B in A's
            // contents, and B's contents are returned; with no folder names the top contents are
            // returned unchanged.
            foreach (var name in names.Skip(2))
            {
                // Folder names are compared exactly and case-sensitively against the unsorted
                // listing, so among folders with the same name the first one listed wins.
                var folder = GetFolderResources(contents, false).FirstOrDefault(f => f.GetName() == name)
                    ?? throw new ArgumentException($"The folder '{name}' does not exist in '{parent.GetName()}'.");
                // Only this per-folder listing is given the single-user-model flag; the top-level
                // listing above is called without it.
                contents = ToResources(folder, _cloudResourceManager.GetFolderContents(hub.Region, project.Id, Urn.FromString(folder.GetId()), _includeSingleUserModels));
                parent = folder;
            }
            return contents;
        }

        public List<FolderResource> GetFolderResources(List<FolderContentResource> folderContents, bool sorted)
        {
            var folders = folderContents.OfType<FolderResource>().ToList();
            // Without sorting the server's order is kept; with it, names are compared by the
            // current culture.
            if (sorted)
            {
                folders.Sort((a, b) => string.Compare(a.GetName(), b.GetName(), StringComparison.CurrentCulture));
            }
            return folders;
        }

        public List<ModelResource> GetModelResources(List<FolderContentResource> folderContents, bool sorted)
        {
            var models = folderContents.OfType<ModelResource>().ToList();
            if (sorted)
            {
                models.Sort((a, b) => string.Compare(a.GetName(), b.GetName(), StringComparison.CurrentCulture));
            }
            return models;
        }

        private static string[] Split(string folderPath)
        {
            // Null is treated as empty, and empty entries are dropped, so leading, trailing and
            // doubled slashes change nothing: "//h1//P/" gives ["h1", "P"].
            return (folderPath ?? string.Empty).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private List<Hub> Hubs()
        {
            // Fetched on first use and reused by every later call until SetUp clears the field.
            return _hubs ?? (_hubs = _cloudResourceManager.GetHubs());
        }

        private Hub FindHub(string hubId)
        {
            // The hub is matched by exact id against the cached list; an unknown id throws
            // ArgumentException.
            return Hubs().FirstOrDefault(h => h.Id == hubId) ?? throw new ArgumentException($"The hub '{hubId}' is not one of the user's hubs.");
        }

        private List<Project> Projects(Hub hub)
        {
            // A hub's projects are fetched once per hub id, then served from the dictionary.
            if (!_projectsByHub.TryGetValue(hub.Id, out var projects))
            {
                projects = _cloudResourceManager.GetProjects(hub.Id, hub.Region);
                _projectsByHub[hub.Id] = projects;
            }
            return projects;
        }

        private ProjectResource FindProject(string[] hubAndProjectName)
        {
            var hub = FindHub(hubAndProjectName[0]);
            // The project is matched by exact name, taking the first one if names repeat; no match
            // throws ArgumentException.
            var project = Projects(hub).FirstOrDefault(p => p.Name == hubAndProjectName[1])
                ?? throw new ArgumentException($"The project '{hubAndProjectName[1]}' is not in the hub '{hub.Id}'.");
            return new ProjectResource(new HubResource(hub), project);
        }

        private static List<FolderContentResource> ToResources(CloudResource parent, List<FolderContents> contents)
        {
            var resources = new List<FolderContentResource>();
            foreach (var content in contents)
            {
                // A content that has a folder becomes a folder resource even if it also carries an
                // item; an item that is not a C4RModelItem is dropped.
                if (content.Folder != null)
                {
                    resources.Add(new FolderResource(parent, content.Folder));
                }
                else if (content.Item is C4RModelItem model)
                {
                    resources.Add(new ModelResource(parent, model));
                }
            }
            return resources;
        }
    }
}
