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
using Host;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class CloudWorksharingDocumentManagementTests
    {
        private static readonly Uri ManagementService = new Uri("http://localhost:48091/");
        private const string Project = "6f1c2a10-0000-4000-8000-0000000000a1";

        [Fact]
        public void StartRegistersTheLookupEntitlementAndDocumentManagementServices()
        {
            var output = new StringWriter();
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
                var service = (SingleServerService)ExternalServiceRegistry.GetService(BuiltInExternalServices.CloudExternalService);
                var server = (ICloudExternalServer)service.GetServer(service.GetActiveServerId());
                Assert.True(server != null, session.Output.ToString());
                AdWebServicesBase.GetInstance().LoggedIn = true;
                var data = new CloudProjectInfo { HubId = "b.hub-1", ProjectId = "b.project-2", ProjectName = "Annex", Region = "US" };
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
                management.Data["hubs"] = JArray.Parse("[{'id':'b.hub-2','name':'west','region':'US'},{'id':'b.hub-1','name':'East','region':'US'}]");
                var args = new Autodesk.Revit.DB.Events.GetHubsRequestedEventArgs();
                session.Application.RaiseGetHubsRequested(args);
                Assert.Equal(new[] { "East", "west" }, args.Hubs.Select(h => h.Name).ToArray());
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
                Assert.Equal("Tower", lookups.GetProjectName("US", new Guid(Project)));
                Assert.Equal(24, lookups.GetProjectVersion("US", new Guid(Project)));
                lookups.GetHubIdAndProjectId("US", new Guid(Project), out var hubId, out var projectId);
                Assert.Equal(("b.hub-1", "b.project-1"), (hubId, projectId));
                Assert.Equal(new[] { "Tower" }, lookups.GetProjects("US").Select(p => p.Name).ToArray());
            });
        }

        /// <summary>Starts the cloud parts with the management service on this machine, signed out until the test signs in.</summary>
        private static void WithManagementService(Action<HostSession, ManagementServer> test)
        {
            var config = CloudConfigurationTests.Config();
            config["rcm"]["regions"][0]["endpoints"]["mgmt"] = new JObject { ["scheme"] = ManagementService.Scheme, ["host"] = ManagementService.Host, ["port"] = ManagementService.Port };
            config["rcm"]["regions"][0]["endpoints"]["gateway"] = config["rcm"]["regions"][0]["endpoints"]["mgmt"].DeepClone();
            var data = JObject.Parse("{'projects':[{'id':'" + Project + "','name':'Tower','version':24,'externalServices':[{'id':'b.project-1','name':'docs','data':{'hubId':'b.hub-1'}}]}]}");
            using (var configServer = CloudConfigurationTests.Serve(config))
            using (var management = new ManagementServer(data, ManagementService))
            {
                management.Start();
                using (var session = TestHost.Start(new StringWriter(), CloudConfigurationTests.Manifest, "Autodesk.Revit.CloudWorksharing.Clients",
                    "Autodesk.Revit.CloudWorksharing.ModelData", "Autodesk.Revit.CloudWorksharing.ModelEditingPermissions", "Autodesk.Revit.CloudWorksharing.DocumentManagement"))
                {
                    ManageSSO.UserId = "user-1";
                    ManageSSO.AccessToken = "token-1";
                    try
                    {
                        test(session, management);
                    }
                    finally
                    {
                        AdWebServicesBase.GetInstance().LoggedIn = false;
                    }
                }
            }
        }
    }
}
