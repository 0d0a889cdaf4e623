using System;
using System.IO;
using System.Linq;
using Autodesk.Revit;
using Autodesk.Revit.CloudWorksharing.DocumentManagement;
using Autodesk.Revit.DB.Collaborate;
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
        public void ProjectLookupsAskTheManagementServiceForTheSignedInUser()
        {
            var config = CloudConfigurationTests.Config();
            config["rcm"]["regions"][0]["endpoints"]["mgmt"] = new JObject { ["scheme"] = ManagementService.Scheme, ["host"] = ManagementService.Host, ["port"] = ManagementService.Port };
            var data = JObject.Parse("{'projects':[{'id':'" + Project + "','name':'Tower','version':24,'externalServices':[{'id':'b.project-1','name':'docs','data':{'hubId':'b.hub-1'}}]}]}");
            using (var configServer = CloudConfigurationTests.Serve(config))
            using (var management = new ManagementServer(data, ManagementService))
            {
                management.Start();
                using (var session = TestHost.Start(new StringWriter(), CloudConfigurationTests.Manifest, "Autodesk.Revit.CloudWorksharing.Clients",
                    "Autodesk.Revit.CloudWorksharing.ModelData", "Autodesk.Revit.CloudWorksharing.DocumentManagement"))
                {
                    var lookups = session.Application.GetExtendedApiService<ISynchronousManagementClientAccess>();
                    ManageSSO.UserId = "user-1";
                    ManageSSO.AccessToken = "token-1";
                    // Signed out, no request is sent.
                    Assert.ThrowsAny<Exception>(() => lookups.GetProjectName("US", new Guid(Project)));
                    AdWebServicesBase.GetInstance().LoggedIn = true;
                    try
                    {
                        Assert.Equal("Tower", lookups.GetProjectName("US", new Guid(Project)));
                        Assert.Equal(24, lookups.GetProjectVersion("US", new Guid(Project)));
                        lookups.GetHubIdAndProjectId("US", new Guid(Project), out var hubId, out var projectId);
                        Assert.Equal(("b.hub-1", "b.project-1"), (hubId, projectId));
                        Assert.Equal(new[] { "Tower" }, lookups.GetProjects("US").Select(p => p.Name).ToArray());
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
