/*
 * Tests the model editing permissions service as the host loads it with the clients, document
 * management and model data add-ins, talking over HTTP to a local model server seeded from the
 * examples' cloudmodels.json. The constructor points the first region's modelPermissions endpoint
 * at that server before serving the configuration, then starts the server and the host and signs
 * in with a fixed user id and token. Dispose signs out and stops the session, the server and the
 * configuration in turn. Tests call the service through the session's command runner or directly,
 * and inspect or edit the server's stored model JSON.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit;
using Autodesk.Revit.CloudWorksharing.ModelData;
using Autodesk.Revit.CloudWorksharing.ModelEditingPermissions;
using Autodesk.Revit.CloudWorksharing.ModelEditingPermissions.DataContracts;
using Autodesk.Revit.CloudWorksharing.ModelEditingPermissions.Serialization;
using Autodesk.Revit.DB.Collaborate;
using CloudConfigService;
using CloudModelService;
using Host;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>Part 081: the model editing permissions add-in, loaded through the host stand-in, over the cloud model service stand-in.</summary>
    [Collection("CloudConfiguration")]
    public class ModelEditingPermissionsServiceTests : IDisposable
    {
        /// <summary>
        /// Project and model GUIDs that every call addresses; the tests expect them to be those of
        /// the model the server stores first, which Stored reads back.
        /// </summary>
        private const string Project = "6f1c2a10-0000-4000-8000-000000000001";
        private const string Model = "9b7d3e20-0000-4000-8000-000000000002";
        /// <summary>
        /// Address the model server listens on; the constructor also writes it into the
        /// configuration.
        /// </summary>
        private static readonly Uri ModelService = new Uri("http://localhost:48090/");

        private readonly StringWriter m_output = new StringWriter();
        private readonly ConfigServer m_config;
        private readonly ModelServer m_models;
        private readonly HostSession m_session;

        public ModelEditingPermissionsServiceTests()
        {
            var config = CloudConfigurationTests.Config();
            // The first region's modelPermissions endpoint is built from the URI's scheme, host
            // and port, so the service calls the local server.
            config["rcm"]["regions"][0]["endpoints"]["modelPermissions"] = new JObject { ["scheme"] = ModelService.Scheme, ["host"] = ModelService.Host, ["port"] = ModelService.Port };
            m_config = CloudConfigurationTests.Serve(config);
            // Seeded from the examples folder beside the add-ins folder; the server keeps its JSON
            // in Models, where tests can read and change it.
            m_models = new ModelServer(JObject.Parse(File.ReadAllText(Path.Combine(HostSession.AddInsFolder, "..", "examples", "cloudmodels.json"))), ModelService);
            m_models.Start();
            m_session = TestHost.Start(m_output, CloudConfigurationTests.Manifest, "Autodesk.Revit.CloudWorksharing.Clients",
                "Autodesk.Revit.CloudWorksharing.DocumentManagement", "Autodesk.Revit.CloudWorksharing.ModelData", "Autodesk.Revit.CloudWorksharing.ModelEditingPermissions");
            // Signed in with a fixed user id and token, so calls raise no sign-in dialog.
            AdWebServicesBase.GetInstance().LoggedIn = true;
            ManageSSO.UserId = "user-1";
            ManageSSO.AccessToken = "token-1";
        }

        public void Dispose()
        {
            // Resets the shared signed-in flag so later test classes start signed out.
            AdWebServicesBase.GetInstance().LoggedIn = false;
            m_session.Dispose();
            m_models.Dispose();
            m_config.Dispose();
        }

        /// <summary>
        /// Looked up from the application on every use.
        /// </summary>
        private IModelEditingPermissionsService Service => m_session.Application.GetExtendedApiService<IModelEditingPermissionsService>();

        /// <summary>
        /// First model in the server's JSON; changes the service makes on the server show up here,
        /// and tests edit it to set up reads.
        /// </summary>
        private JObject Stored => (JObject)m_models.Models["models"][0];

        [Fact]
        public void StartupRegistersThePermissionsServiceWhenTheHostConfiguresTheExtendedApi()
        {
            // Both lines come from the startup log written to m_output.
            Assert.Contains("CloudWorksharingModelEditingPermissionsApplication started, Succeeded", m_output.ToString());
            Assert.Contains("extended API: registers IModelEditingPermissionsService as ModelEditingPermissionsService", m_output.ToString());
        }

        [Fact]
        public void RelinquishingByNameFreesOnlyTheUsersThatHoldPermissions()
        {
            // The command string carries the region, the quoted GUIDs and a JSON array of two
            // names, and the command returns "null". Only the name that holds permissions is
            // removed, so one user remains and only element 301 stays owned.
            Assert.Equal("null", m_session.Run($"IModelEditingPermissionsService.RelinquishUsers:US,\"{Project}\",\"{Model}\",[\"ben\",\"cleo\"]"));
            Assert.Equal(new[] { "ana" }, Stored["users"].Select(u => (string)u["userName"]));
            Assert.Equal(new[] { 301L }, Stored["ownedElements"].Select(e => (long)e["elementId"]));
            // Nobody of these names holds permissions: the service is not asked to relinquish.
            Service.RelinquishUsers("US", new Guid(Project), new Guid(Model), new[] { "cleo" }).Wait();
            // Still one user: nothing was relinquished.
            Assert.Single(Stored["users"]);
        }

        [Fact]
        public void WhoHoldsPermissionsIsAskedOfTheServiceByExactName()
        {
            // Both users with permissions come back, in the server's order.
            Assert.Equal(new[] { "ana", "ben" }, Service.GetUsersWithPermissions("US", new Guid(Project), new Guid(Model)).Result);
            Assert.True(Service.DoesUserCheckOutModel("US", new Guid(Project), new Guid(Model), "ben").Result);
            // Names must match exactly, so a differently capitalized name is not found.
            Assert.False(Service.DoesUserCheckOutModel("US", new Guid(Project), new Guid(Model), "Ben").Result);
            // A model the service does not know fails the call.
            Assert.ThrowsAny<Exception>(() => Service.GetUsersWithPermissions("US", new Guid(Project), Guid.NewGuid()).Result);
        }

        [Fact]
        public void PermissionUpdatesMergeOwnershipWithTheDownloadedActiveElementSnapshots()
        {
            // Version 5 and this ETag are what the read should report.
            Stored["version"] = 5;
            Stored["etag"] = "\"permissions-5\"";
            // One updated element (302, version 5, changed by user 2), one deleted element (404)
            // and one updated workset (7).
            var snapshot = new AESnapshot
            {
                UpdatedElements = new List<ExtActiveElement> { new ExtActiveElement { ElementId = 302, ModelVersion = 5, ModificationUserId = 2 } },
                DeletedElements = new List<ExtActiveElement> { new ExtActiveElement { ElementId = 404, ModelVersion = 5 } },
                UpdatedWorksets = new List<ExtActiveWorkset> { new ExtActiveWorkset { WorksetId = 7 } },
            };
            // The snapshot is stored inline under its file name, so the service can download it.
            Stored["aeSnapshots"] = new JArray { new JObject { ["fileName"] = "ae-5.json", ["episodeGuid"] = Guid.NewGuid(), ["snapshot"] = JObject.FromObject(snapshot) } };

            // From base version 3 with no ETag, ownership and snapshot data are merged per
            // element: 302 carries both records, 404, deleted in the snapshot, has no owner, and
            // the snapshot's version 5 becomes the latest.
            var updates = Service.GetAllPermissionUpdates(null, new Metadata(), 3, false, null);
            Assert.Equal(new[] { 301L, 302L, 303L, 404L }, updates.ElementInformation.Keys.OrderBy(k => k));
            Assert.Equal(2, updates.ElementInformation[302].OwnedElement.UserId);
            Assert.Equal(5, updates.ElementInformation[302].ActiveElement.ModelVersion);
            Assert.Null(updates.ElementInformation[404].OwnedElement);
            Assert.NotNull(updates.WorksetInformation[7].ActiveWorkset);
            Assert.Equal(new[] { "ana", "ben" }, updates.Users.Select(u => u.UserName));
            Assert.Equal(5, updates.LatestVersionForAeSnapshots);
            Assert.Equal("\"permissions-5\"", updates.ETag);

            // Asked again with its tag, nothing has changed: the tag and base version come back alone.
            var unchanged = Service.GetAllPermissionUpdates(null, new Metadata(), 3, false, updates.ETag);
            Assert.Equal("\"permissions-5\"", unchanged.ETag);
            // Nothing changed, so the base version 3 comes back with no element data.
            Assert.Equal(3, unchanged.LatestVersionForAeSnapshots);
            Assert.Null(unchanged.ElementInformation);

            // A snapshot that can't be downloaded fails the whole read.
            Stored["aeSnapshots"] = new JArray { new JObject { ["fileName"] = "ae-6.json", ["episodeGuid"] = Guid.NewGuid() } };
            // One failed download makes the whole result null rather than partial.
            Assert.Null(Service.GetAllPermissionUpdates(null, new Metadata(), 3, false, null));
        }

        [Fact]
        public void AnActiveElementSnapshotIsWrittenAsJsonThatReadsBack()
        {
            var file = Path.Combine(Path.GetTempPath(), "ae-" + Guid.NewGuid().ToString("N") + ".json");
            // The lists go in this order: updated elements, deleted elements, updated worksets,
            // deleted worksets, as the read-back shows with workset 4 landing among the deleted.
            Service.SerializeAeSnapshotStream(new List<ExtActiveElement> { new ExtActiveElement { ElementId = 9, WorksetId = 1 } }, new List<ExtActiveElement>(),
                new List<ExtActiveWorkset>(), new List<ExtActiveWorkset> { new ExtActiveWorkset { WorksetId = 4 } }, file);
            // Read back with the contracts' serializer, independently of the service.
            var read = new AESnapshotSerializer().Deserialize(file);
            Assert.Equal(9, read.UpdatedElements.Single().ElementId);
            Assert.Equal(4, read.DeletedWorksets.Single().WorksetId);
        }

        /// <summary>
        /// Fixed metadata for the test's project and model in US at version 3; the episode and
        /// local model GUIDs are left empty.
        /// </summary>
        private class Metadata : ILocalDocumentMetadataAccessor
        {
            public Guid LatestEpisodeGuid => Guid.Empty;
            public int LatestVersionNumber => 3;
            public string LatestVersionUrn => null;
            public string Region => "US";
            public Guid ProjectGuid => new Guid(Project);
            public Guid CentralModelGuid => new Guid(Model);
            public Guid LocalModelGuid => Guid.Empty;
        }
    }
}
