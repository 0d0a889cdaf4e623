/*
 * Answers the application's cloud navigation requests for hubs, projects and folder contents by
 * querying the shared CloudResourceManager and filling in each event's arguments. Register must
 * run first; after that each handler journals the request, fetches data and converts the gateway
 * entities into Revit ForgeDM hub, project, folder and model objects. Folder requests go through
 * one of two populateFolderContents overloads. The overload taking only the arguments fetches
 * contents and checks folder permissions. The overload taking lists converts the result and passes
 * it to the event. Any failure is written to the journal and then rethrown to the raiser of the
 * event.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;
using Autodesk.Gateway.Client.Entities.Generic;
using Autodesk.Extensions;
using Autodesk.Revit.DB.Events;
using ApplicationServices = Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.CloudWorksharing.DocumentManagement
{
    public class CloudResourceNavigationObserver
    {
        /// <summary>
        /// One manager instance serves all three handlers. Its team-hub and team-project checks
        /// decide how folder contents are listed.
        /// </summary>
        private readonly CloudResourceManager _cloudResourceManager;

        public CloudResourceNavigationObserver(CloudResourceManager cloudResourceManager)
        {
            _cloudResourceManager = cloudResourceManager;
        }

        /// <summary>
        /// Subscribes the three handlers. Registering twice would run each handler twice for a
        /// single request.
        /// </summary>
        public void Register(ApplicationServices.Application app)
        {
            app.GetHubsRequested += handleGetHubsRequestedEvent;
            app.GetProjectsRequested += handleGetProjectsRequestedEvent;
            app.GetFolderContentsRequested += handleGetFolderContentsRequestedEvent;
        }

        /// <summary>
        /// A null list skips its setter entirely. For example, the top-folder path passes null
        /// items, so SetModels is never called, whereas an empty list calls the setter with nothing
        /// in it.
        /// </summary>
        void populateFolderContents(GetFolderContentsRequestedEventArgs args, List<Folder> folders, List<Item> items)
        {
            if (folders != null)
            {
                var models = new List<DB.ForgeDM.CloudFolder>();
                foreach (var folder in folders)
                {
                    var cloudModel = new DB.ForgeDM.CloudFolder(folder.Id, folder.Name);
                    models.Add(cloudModel);
                }

                args.SetFolders(models);
            }

            if (items != null)
            {
                var models = new List<DB.ForgeDM.CloudModel>();
                foreach (var item in items)
                {
                    // Only items whose extension type is the C4R model type become CloudModels,
                    // and the cast below depends on this check. Other item kinds are silently left
                    // out.
                    if (item.Extension.Type == Autodesk.Gateway.Client.Entities.Generic.C4RModelItem.C4RModelExtensionType)
                    {
                        var model = (Autodesk.Gateway.Client.Entities.Generic.C4RModelItem)item;

                        // The tip version's name is used when present. If the tip or its version
                        // is missing, the item's DisplayName is shown instead.
                        string versionName = model.Tip?.Version?.Name;
                        if (null == versionName)
                        {
                            versionName = model.DisplayName;
                        }
                        var cloudModel = new DB.ForgeDM.CloudModel(model.Id, versionName, model.ModelGuid);
                        models.Add(cloudModel);
                    }
                }
                args.SetModels(models);
            }
        }

        /// <summary>
        /// Loads the folder named by args.FolderId. It runs the contents fetch and the permission
        /// check side by side, then filters the items before handing both lists to the list-taking
        /// overload.
        /// </summary>
        void populateFolderContents(GetFolderContentsRequestedEventArgs args)
        {
            var urn = Urn.FromString(args.FolderId);
            var cloudResourceManager = _cloudResourceManager;
            Task<List<FolderContents>> folderContentsTask =
                cloudResourceManager.GetFolderContentsAsync(args.Region, args.ProjectId, urn, false);
            // Team projects skip the remote check and count as permitted. Other projects must
            // grant both "read" and "create" on the folder.
            Task<bool> folderPermissionsCheckTask =
                cloudResourceManager.IsTeamProject(args.ProjectId) ?
                Task.FromResult(true) :
                cloudResourceManager.CheckFolderPermissionsAsync(args.Region, args.ProjectId, urn, new[] { "read", "create" });

            // Blocks the event thread until both tasks finish. GetResult rethrows a task failure,
            // and the handler's catch journals it.
            Task.WhenAll(new Task[] { folderContentsTask, folderPermissionsCheckTask }).GetAwaiter().GetResult();

            if (folderContentsTask.Result != null)
            {
                var folders = cloudResourceManager.GetFolders(folderContentsTask.Result, true);
                List<Item> items;
                // Without permission, subfolders are still listed but an empty model list is sent,
                // so no models appear in the folder.
                if (folderPermissionsCheckTask.Result)
                {
                    items = cloudResourceManager.GetItems(folderContentsTask.Result, true);

                    // The Model Publishing team decided that models will only show up as links in projects that
                    // are in Team Hubs and BIM360 Projects.  If we don't restrict this, then models that that are
                    // against a Seek project will show up here.  That isn't allowed.  Hence, the check for whether
                    // it is a team project.
                    if (!cloudResourceManager.IsTeamProject(args.ProjectId))
                    {
                        // Ths bit of code ensures that we only show the original items as worksharing central models
                        // that do a numkeep publish to Cloud.  This prevents having duplicate central models that
                        // confuse users.

                        // We only need to do this check for Seek Accounts because Team Hubs and BIM360
                        // Projects are not allowed to do numkeep publihses.
                        for(int i = items.Count-1; i >= 0; i--)
                        {
                            // The loop walks from the last index down, so RemoveAt only shifts
                            // entries that were already visited. With items [A, B, C], removing C
                            // at index 2 leaves A and B still ahead at indexes 1 and 0.
                            var currentItem = items[i];
                            if(currentItem is C4RModelItem modelItem)
                            {
                                if(!cloudResourceManager.IsModelItemOriginal(args.Region, modelItem))
                                {
                                    // This is a worksharing central model but not the original item, i.e. someone
                                    // has done a publish that is not in the legacy mode that keeps the guid and
                                    // the urn.
                                    items.RemoveAt(i);
                                }
                            }
                        }
                    }
                }
                else
                    items = new List<Item>();

                // A null contents result skips this call, so the event gets neither folders nor
                // models.
                populateFolderContents(args, folders, items);
            }
        }

        /// <summary>
        /// Journals the request, converts every hub (id, name, region) into a CloudHub and sets
        /// them on the event. A null hub list leaves the event untouched.
        /// </summary>
        void handleGetHubsRequestedEvent(object sender, GetHubsRequestedEventArgs args)
        {
            CollaborateUtils.JournalCollaborationStatus("CloudResourceNavigationObserver.application_GetHubsRequested",
                "Handling event to get hubs.");

            try
            {
                var hubs = _cloudResourceManager.GetHubs();

                if (hubs != null)
                {
                    List<Autodesk.Revit.DB.ForgeDM.CloudHub> models = new List<Autodesk.Revit.DB.ForgeDM.CloudHub>();
                    foreach (var hub in hubs)
                    {
                        Revit.DB.ForgeDM.CloudHub cloudHub = new Autodesk.Revit.DB.ForgeDM.CloudHub(hub.Id, hub.Name, hub.Region);
                        models.Add(cloudHub);
                    }

                    args.SetHubs(models);
                }
            }
            catch (Exception e)
            {
                // The inner exception's message is preferred, since it usually holds the real
                // cause when the outer exception only wraps it.
                CollaborateUtils.JournalCollaborationStatus(
                    "CloudResourceNavigationObserver.handleGetHubsRequestedEvent",
                    e.InnerException == null ? e.Message : e.InnerException.Message);
                // A bare throw rethrows the same exception with its stack trace, so the event
                // raiser still sees the failure.
                throw;
            }
        }

        void handleGetProjectsRequestedEvent(object sender, GetProjectsRequestedEventArgs args)
        {
            CollaborateUtils.JournalCollaborationStatus("CloudResourceNavigationObserver.application_GetProjectsRequested",
                "Handling event to get projects for hub '" + args.HubId + "'.");

            try
            {
                // Projects are looked up by hub id and region. Each is converted with its id, name
                // and Guid, and a null result leaves the event unset.
                var projects = _cloudResourceManager.GetProjects(args.HubId, args.Region);

                if (projects != null)
                {
                    List<Autodesk.Revit.DB.ForgeDM.CloudProject> models = new List<Autodesk.Revit.DB.ForgeDM.CloudProject>();
                    foreach (var project in projects)
                    {
                        Revit.DB.ForgeDM.CloudProject cloudProject = new Autodesk.Revit.DB.ForgeDM.CloudProject(project.Id, project.Name, project.Guid);
                        models.Add(cloudProject);
                    }

                    args.SetProjects(models);
                }
            }
            catch (Exception e)
            {
                CollaborateUtils.JournalCollaborationStatus(
                    "CloudResourceNavigationObserver.handleGetProjectsRequestedEvent",
                    e.InnerException == null ? e.Message : e.InnerException.Message);
                throw;
            }
        }

        void handleGetFolderContentsRequestedEvent(object sender, GetFolderContentsRequestedEventArgs args)
        {
            // The journal text only distinguishes a top-level request from a folder request; the
            // branching on the id happens below.
            if (string.IsNullOrWhiteSpace(args.FolderId))
            {
                CollaborateUtils.JournalCollaborationStatus("CloudResourceNavigationObserver.application_GetFolderContentsRequested",
                $"Handling event to get top folder contents for hub '{args.HubId}' and project '{args.ProjectId}'.");
            }
            else
            {
                CollaborateUtils.JournalCollaborationStatus("CloudResourceNavigationObserver.application_GetFolderContentsRequested",
                    $"Handling event to get folder contents for project '{args.ProjectId}' and folder '{args.FolderId}'.");
            }

            try
            {
                // no folder Id indicates that this is the top level folder
                if (string.IsNullOrEmpty(args.FolderId))
                {
                    var cloudResourceManager = _cloudResourceManager;

                    // get folders
                    var topFolders = cloudResourceManager.GetTopFolders(args.HubId, args.Region, args.ProjectId);

                    // nothing in the top folders, nothing more to do...
                    if (null != topFolders)
                    {
                        // A team hub exposes a single top folder whose contents are shown
                        // directly. Other hubs list their top folders as the result.
                        bool isTeamHub = cloudResourceManager.IsTeamHub(args.HubId);
                        // Single throws unless exactly one top folder came back, and the catch
                        // below journals and rethrows that. Writing the folder id into args lets
                        // the one-argument overload treat it like any other folder.
                        if (isTeamHub)
                        {
                            // top folder is only listed folder
                            args.FolderId = topFolders.Single().Id;

                            // populate the folder contents as if it was just another folder
                            populateFolderContents(args);
                        }
                        else
                        {
                            // Only folders are passed here, so top folders of non-team hubs never
                            // list models.
                            populateFolderContents(args, topFolders, null);
                        }
                    }
                }
                else
                {
                    // A non-empty folder id goes straight to the fetch-and-filter path.
                    populateFolderContents(args);
                }
            }
            catch (Exception e)
            {
                CollaborateUtils.JournalCollaborationStatus(
                    "CloudResourceNavigationObserver.handleGetFolderContentsRequestedEvent",
                        e.InnerException == null ? e.Message : e.InnerException.Message);
                throw;
            }
        }
    }
}
