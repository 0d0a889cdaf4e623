/*
 * Tests the cloud document management add-in: publishing, cloud links loaded from local copies,
 * save-as, hub and project browsing, project lookups and service registration.
 * WithManagementService serves a configuration that sends management and gateway calls to one
 * local server and model and versioning calls to another. It seeds both servers, starts a host
 * with the cloud add-ins and sets the SSO user and token. Tests stay signed out until they set
 * LoggedIn, and the helper signs out again afterwards. Documents are built as JSON by CloudModel
 * and Link, then exercised through run commands or raised host events.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit;
using Autodesk.Revit.CloudWorksharing.DocumentManagement;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Collaborate;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.DB.ExternalService.ExternalServices;
using CloudConfigService;
using CloudManagementService;
using CloudModelService;
using Host;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class CloudWorksharingDocumentManagementTests
    {
        /// <summary>
        /// Management and gateway endpoints point here; model and versioning endpoints point at the
        /// next port.
        /// </summary>
        private static readonly Uri ManagementService = new Uri("http://localhost:48091/");
        private static readonly Uri ModelService = new Uri("http://localhost:48092/");
        private const string Project = "6f1c2a10-0000-4000-8000-0000000000a1";
        private const string HostModel = "9b7d3e20-0000-4000-8000-0000000000b1";
        /// <summary>
        /// The model server seeds this GUID under both projects.
        /// </summary>
        private const string Annex = "9b7d3e20-0000-4000-8000-0000000000b2";
        private const string OtherProject = "6f1c2a10-0000-4000-8000-0000000000a2";
        /// <summary>
        /// Episode of the Annex central model, declared in the host document's cloudCentralModels
        /// list.
        /// </summary>
        private static readonly Guid AnnexEpisode = new Guid("0e1f2a3b-0000-4000-8000-0000000000c1");
        /// <summary>
        /// Server id that Link gives every link; save-as leaves a link with any other server id
        /// alone.
        /// </summary>
        private static readonly Guid A360Server = new Guid("D2C3617D-7A16-45BC-B395-44897852F485");

        [Fact]
        public void PublishingACloudModelPublishesItsLatestVersionWithTheVersioningService()
        {
            WithManagementService((session, management, models) =>
            {
                // Signed out, the command is still handed on, but the publish request is refused
                // and journaled, so publishedVersion stays null.
                session.Open(CloudModel(HostModel));
                // Signed out, the request is refused and journaled; nothing is published.
                Assert.StartsWith("handed to ", session.Run("CLOUD_MODEL_PUBLISH"));
                Assert.Null(models.Models["models"][0]["publishedVersion"]);
                Assert.Contains($"Published model {HostModel} failed", session.Output.ToString());

                AdWebServicesBase.GetInstance().LoggedIn = true;
                session.Run("CLOUD_MODEL_PUBLISH");
                // Signed in, the server records the model's seeded latest version, 5, as
                // published.
                Assert.Equal(5, (int)models.Models["models"][0]["publishedVersion"]);
                Assert.Contains("PublishModel: Publish request is accepted by server, status is Completed", session.Output.ToString());

                // A model with no model GUID sends no request.
                session.Open(CloudModel(Guid.Empty.ToString()));
                session.Run("CLOUD_MODEL_PUBLISH");
                Assert.Contains("PublishModel: Invalid model guid.", session.Output.ToString());
            });
        }

        [Fact]
        public void ACloudLinkLoadsFromALocalCopyMadeFromItsCentralModelOnce()
        {
            WithManagementService((session, management, models) =>
            {
                AdWebServicesBase.GetInstance().LoggedIn = true;
                // CacheFolder is static, so each test uses its own folder, and the finally block
                // restores the default path and deletes the copies.
                var cache = Path.Combine(Path.GetTempPath(), "cloudcache-" + Guid.NewGuid().ToString("N"));
                CloudCentralModels.CacheFolder = cache;
                try
                {
                    var model = CloudModel(HostModel);
                    // The document declares version 3 and an episode for the Annex central model,
                    // matching the model server's seeded version 3.
                    model["cloudCentralModels"] = JArray.FromObject(new[] { new { modelGuid = Annex, version = 3, episode = AnnexEpisode } });
                    ((JArray)model["elements"]).Add(Link("Annex", Project, Annex));
                    session.Open(model);
                    // Local copies are kept as <cache>/<project>/<model>.rvt.
                    var copy = Path.Combine(cache, Project, Annex + ".rvt");
                    Assert.Equal($"Annex: Loaded from {copy}", session.Run("RELOAD_LINKS"));
                    // The copy records the central version it was made from, 3.
                    Assert.Contains("latestCentralVersion=3", File.ReadAllText(copy));
                    Assert.Contains("has been successfully recreated from its central model", session.Output.ToString());
                    // Reloaded, the copy is up to date with its central model and stays.
                    Assert.Equal($"Annex: Loaded from {copy}", session.Run("RELOAD_LINKS"));
                    Assert.Contains("is already up-to-date with its central model", session.Output.ToString());

                    // A link into another project is refused.
                    var other = CloudModel(HostModel);
                    ((JArray)other["elements"]).Add(Link("Elsewhere", OtherProject, Annex));
                    // Links must stay within the host model's project. This one names the other
                    // project and fails with the exception shown.
                    session.Open(other);
                    Assert.Equal("Elsewhere: Failure: InvalidLinkBetweenDifferentA360ProjectsException", session.Run("RELOAD_LINKS"));
                }
                finally
                {
                    CloudCentralModels.CacheFolder = Path.Combine(Path.GetTempPath(), "HostCloudCache");
                    if (Directory.Exists(cache)) Directory.Delete(cache, true);
                }
            });
        }

        [Fact]
        public void SavingACloudModelUnderAnotherNameUnloadsItsCloudLinks()
        {
            WithManagementService((session, management, models) =>
            {
                var model = CloudModel(HostModel);
                ((JArray)model["elements"]).Add(Link("Annex", Project, Annex));
                // Same target as the first link but its own id, 11, since Link always uses 10, and
                // a server id other than the one Link sets.
                var other = Link("Site", Project, Annex);
                other["id"] = 11;
                other["parameters"]["LinkServerId"] = Guid.NewGuid().ToString();
                ((JArray)model["elements"]).Add(other);
                var document = session.Open(model).Document;
                var path = Path.Combine(Path.GetTempPath(), "tower-" + Guid.NewGuid().ToString("N") + ".json");
                try
                {
                    // Saving under a new path unloads the link carrying Link's server id (id 10),
                    // while the link with another server id (id 11) stays loaded.
                    Assert.Equal("saved as " + path, session.Run("SAVE_AS:" + path));
                    Assert.False(RevitLinkType.IsLoaded(document, new ElementId(10)));
                    // A link of another server stays loaded.
                    Assert.True(RevitLinkType.IsLoaded(document, new ElementId(11)));
                }
                finally
                {
                    // The saved file is deleted even when an assertion fails.
                    File.Delete(path);
                }
            });
        }

        private static JObject CloudModel(string modelGuid)
        {
            // Starts from the test host's base model and marks it as a cloud central in region US
            // under Project.
            var model = TestHost.Model();
            model["central"] = JObject.FromObject(new { cloud = true, region = "US", projectGuid = Project, modelGuid });
            return model;
        }

        /// <summary>
        /// Builds a loaded RevitLinkType element, always with id 10 and the server id above.
        /// LinkReference names the region, project and model, e.g.
        /// LinkedModelRegion=US;LinkedModelProjectId=&lt;project&gt;;LinkedModelModelId=&lt;model&gt;.
        /// </summary>
        private static JObject Link(string name, string project, string model) => JObject.FromObject(new
        {
            id = 10, @class = "RevitLinkType", name,
            parameters = new
            {
                LinkServerId = A360Server.ToString(),
                LinkReference = $"LinkedModelRegion=US;LinkedModelProjectId={project};LinkedModelModelId={model}",
                LinkLoaded = 1,
            },
        });

        [Fact]
        public void StartRegistersTheLookupEntitlementAndDocumentManagementServices()
        {
            var output = new StringWriter();
            // The session is started and disposed at once; afterwards the log is checked for the
            // start result and the three registrations.
            using (TestHost.Start(output, "Autodesk.Revit.CloudWorksharing.DocumentManagement"))
            {
            }
            var log = output.ToString();
            Assert.Contains("DocumentManagementApplication started, Succeeded", log);
            Assert.Contains("registers ISynchronousManagementClientAccess as SynchronousManagementClientAccess", log);
            Assert.Contains("registers IRcmEntitlementAccessor as ManagementClientWrapper", log);
            Assert.Contains("registers ICloudWorksharingDocumentManagementService as CloudWorksharingDocumentManagementService", log);
        }

        [Fact]
        public void CloudServerRegistersTheHubProjectWithTheManagementService()
        {
            WithManagementService((session, management) =>
            {
                // The add-in's server must be the active one of the single-server cloud service;
                // if it is not, the assertion message shows the session output.
                var service = (SingleServerService)ExternalServiceRegistry.GetService(BuiltInExternalServices.CloudExternalService);
                var server = (ICloudExternalServer)service.GetServer(service.GetActiveServerId());
                Assert.True(server != null, session.Output.ToString());
                AdWebServicesBase.GetInstance().LoggedIn = true;
                var data = new CloudProjectInfo { HubId = "b.hub-1", ProjectId = "b.project-2", ProjectName = "Annex", Region = "US" };
                // Executing with the project info posts the project to the management service. It
                // is stored last, with its GUID, name and the hub id under its external services.
                server.Execute(data);
                var stored = (JObject)management.Data["projects"].Last;
                Assert.Equal(data.ProjectGuid, new Guid((string)stored["id"]));
                Assert.Equal("Annex", (string)stored["Name"]);
                Assert.Equal("b.hub-1", (string)stored["ExternalServices"][0]["Data"]["hubId"]);
            });
        }

        [Fact]
        public void BrowsingForHubsListsTheSignedInUsersHubsByName()
        {
            WithManagementService((session, management) =>
            {
                AdWebServicesBase.GetInstance().LoggedIn = true;
                // Hubs are seeded out of name order, and the browse result lists them by name.
                management.Data["hubs"] = JArray.Parse("[{'id':'b.hub-2','name':'west','region':'US'},{'id':'b.hub-1','name':'East','region':'US'}]");
                var args = new Autodesk.Revit.DB.Events.GetHubsRequestedEventArgs();
                session.Application.RaiseGetHubsRequested(args);
                Assert.Equal(new[] { "East", "west" }, args.Hubs.Select(h => h.Name).ToArray());
            });
        }

        [Fact]
        public void BrowsingATeamHubListsItsProjectsAndTheTopFoldersFoldersAndModels()
        {
            WithManagementService((session, management) =>
            {
                AdWebServicesBase.GetInstance().LoggedIn = true;
                // One team hub with two projects. Tower has a single top folder holding a
                // subfolder, a cloud model item and a plain file item.
                management.Data["hubs"] = JArray.Parse("[{'id':'a.hub-1','name':'Team','region':'US','projects':[{'id':'a.project-2','name':'Yard'},{'id':'a.project-1','name':'Tower',"
                    + "'folders':[{'id':'urn:adsk.wipprod:fs.folder:co.top','name':'Project Files','folders':[{'id':'urn:adsk.wipprod:fs.folder:co.2','name':'Plans'}],"
                    + "'items':[{'id':'urn:adsk.wipprod:dm.lineage:m1','displayName':'Tower.rvt','extension':{'type':'items:autodesk.bim360:C4RModel'},'modelGuid':'" + HostModel + "','tip':{'version':{'name':'Tower v5'}}},"
                    + "{'id':'urn:adsk.wipprod:dm.lineage:d1','displayName':'Notes.pdf','extension':{'type':'items:autodesk.core:File'}}]}]}]}]");
                var projects = new Autodesk.Revit.DB.Events.GetProjectsRequestedEventArgs("a.hub-1", "US");
                session.Application.RaiseGetProjectsRequested(projects);
                // Projects come back by name, Tower before Yard, though they were seeded the other
                // way.
                Assert.Equal(new[] { "Tower", "Yard" }, projects.Projects.Select(p => p.Name).ToArray());

                // A team hub's single top folder is opened at once; only its cloud models are listed.
                var contents = new Autodesk.Revit.DB.Events.GetFolderContentsRequestedEventArgs("a.hub-1", "US", "a.project-1", null);
                session.Application.RaiseGetFolderContentsRequested(contents);
                Assert.Equal("urn:adsk.wipprod:fs.folder:co.top", contents.FolderId);
                Assert.Equal(new[] { "Plans" }, contents.Folders.Select(f => f.Name).ToArray());
                Assert.Equal(new[] { ("Tower v5", new Guid(HostModel)) }, contents.Models.Select(m => (m.Name, m.ModelGuid)).ToArray());
            });
        }

        [Fact]
        public void ProjectLookupsAskTheManagementServiceForTheSignedInUser()
        {
            WithManagementService((session, management) =>
            {
                var lookups = session.Application.GetExtendedApiService<ISynchronousManagementClientAccess>();
                // Signed out, no request is sent.
                Assert.ThrowsAny<Exception>(() => lookups.GetProjectName("US", new Guid(Project)));
                AdWebServicesBase.GetInstance().LoggedIn = true;
                // Values come from the seeded management data: the name, version 24, the hub and
                // project ids of the external service, and all projects in seed order.
                Assert.Equal("Tower", lookups.GetProjectName("US", new Guid(Project)));
                Assert.Equal(24, lookups.GetProjectVersion("US", new Guid(Project)));
                lookups.GetHubIdAndProjectId("US", new Guid(Project), out var hubId, out var projectId);
                Assert.Equal(("b.hub-1", "b.project-1"), (hubId, projectId));
                Assert.Equal(new[] { "Tower", "Depot" }, lookups.GetProjects("US").Select(p => p.Name).ToArray());
            });
        }

        /// <summary>Starts the cloud parts with the management service on this machine, signed out until the test signs in.</summary>
        private static void WithManagementService(Action<HostSession, ManagementServer> test) =>
            WithManagementService((session, management, models) => test(session, management));

        /// <summary>
        /// Servers start before the host session so the add-ins can reach them once loaded; the
        /// using blocks dispose the session first and the servers after it.
        /// </summary>
        private static void WithManagementService(Action<HostSession, ManagementServer, ModelServer> test)
        {
            var config = CloudConfigurationTests.Config();
            // Gateway calls share the management server and versioning calls share the model
            // server, through cloned endpoint objects.
            config["rcm"]["regions"][0]["endpoints"]["mgmt"] = new JObject { ["scheme"] = ManagementService.Scheme, ["host"] = ManagementService.Host, ["port"] = ManagementService.Port };
            config["rcm"]["regions"][0]["endpoints"]["gateway"] = config["rcm"]["regions"][0]["endpoints"]["mgmt"].DeepClone();
            config["rcm"]["regions"][0]["endpoints"]["model"] = new JObject { ["scheme"] = ModelService.Scheme, ["host"] = ModelService.Host, ["port"] = ModelService.Port };
            config["rcm"]["regions"][0]["endpoints"]["versioning"] = config["rcm"]["regions"][0]["endpoints"]["model"].DeepClone();
            // Tower has version 24 and an external service carrying the hub and project ids; Depot
            // has no external service.
            var data = JObject.Parse("{'projects':[{'id':'" + Project + "','name':'Tower','version':24,'externalServices':[{'id':'b.project-1','name':'docs','data':{'hubId':'b.hub-1'}}]},"
                + "{'id':'" + OtherProject + "','name':'Depot','version':23}]}");
            // The Annex GUID appears in both projects at version 3; Tower's model is at version 5.
            var models = JObject.FromObject(new { models = new[] { new { projectGuid = Project, modelGuid = HostModel, name = "Tower", version = 5, lastTimeModified = "2026-01-02T03:04:05", lastUserEdited = "ana" },
                new { projectGuid = Project, modelGuid = Annex, name = "Annex", version = 3, lastTimeModified = "2026-01-02T03:04:05", lastUserEdited = "ben" },
                new { projectGuid = OtherProject, modelGuid = Annex, name = "Annex", version = 3, lastTimeModified = "2026-01-02T03:04:05", lastUserEdited = "ben" } } });
            using (var configServer = CloudConfigurationTests.Serve(config))
            using (var management = new ManagementServer(data, ManagementService))
            using (var modelServer = new ModelServer(models, ModelService))
            {
                management.Start();
                modelServer.Start();
                // Loads the configuration manifest and the clients, model data, editing
                // permissions and document management add-ins.
                using (var session = TestHost.Start(new StringWriter(), CloudConfigurationTests.Manifest, "Autodesk.Revit.CloudWorksharing.Clients",
                    "Autodesk.Revit.CloudWorksharing.ModelData", "Autodesk.Revit.CloudWorksharing.ModelEditingPermissions", "Autodesk.Revit.CloudWorksharing.DocumentManagement"))
                {
                    // The SSO user and token are set, but LoggedIn stays false until a test sets
                    // it.
                    ManageSSO.UserId = "user-1";
                    ManageSSO.AccessToken = "token-1";
                    try
                    {
                        test(session, management, modelServer);
                    }
                    finally
                    {
                        // LoggedIn is static, so it is reset even when the test fails.
                        AdWebServicesBase.GetInstance().LoggedIn = false;
                    }
                }
            }
        }
    }
}
