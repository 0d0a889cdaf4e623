/*
 * Runs the model browser's management and versioning clients against two local servers. One is a
 * configuration server whose model and versioning endpoints are rewritten to point at the other, a
 * ModelServer seeded from the examples' cloud models file. The constructor also points the journal
 * at a temporary file and loads only the configuration and clients add-ins into a fresh host
 * session. It registers a retrier that calls each method once and marks the user logged in with a
 * token; Dispose undoes these steps in reverse. Stored reads the server's live first model, so
 * tests can set its fields before a call and read what the server recorded afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit;
using Autodesk.Revit.CloudWorksharing.Shared;
using Autodesk.Revit.DB.Collaborate;
using CloudConfigService;
using CloudModelService;
using Host;
using Microsoft.Extensions.DependencyInjection;
using ModelBrowserDB.C4R;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Part 070, the model browser's service calls, made as part 061 makes them: its clients are created with the host's
    /// extended API services (part 010's client providers, at the endpoints of the configuration service, part 074), and
    /// reach the cloud model service on this machine.
    /// </summary>
    [Collection("CloudConfiguration")]
    public class ModelBrowserDBTests : IDisposable
    {
        private static readonly Guid Project = new Guid("6f1c2a10-0000-4000-8000-000000000001");
        private static readonly Guid Model = new Guid("9b7d3e20-0000-4000-8000-000000000002");
        /// <summary>
        /// Service is the model server's address, which is also written into the configuration's
        /// endpoints.
        /// </summary>
        private static readonly Uri Service = new Uri("http://localhost:48089/");

        private readonly string m_journal = Path.GetTempFileName();
        /// <summary>
        /// The previous journal path is kept so Dispose can restore it, since Journal.FilePath is
        /// static and shared by all tests.
        /// </summary>
        private readonly string m_oldJournal = Autodesk.Revit.ApplicationServices.Journal.FilePath;
        private readonly ConfigServer m_config;
        private readonly ModelServer m_models;
        private readonly HostSession m_session;

        public ModelBrowserDBTests()
        {
            Autodesk.Revit.ApplicationServices.Journal.FilePath = m_journal;
            var config = CloudConfigurationTests.Config();
            // Only the first region's model and versioning endpoints are redirected, each given as
            // scheme, host and port.
            foreach (var endpoint in new[] { "model", "versioning" })
            {
                config["rcm"]["regions"][0]["endpoints"][endpoint] = new JObject { ["scheme"] = Service.Scheme, ["host"] = Service.Host, ["port"] = Service.Port };
            }
            m_config = CloudConfigurationTests.Serve(config);
            // The seed is read from the examples folder beside the add-ins folder, and its first
            // model is adjusted below.
            var models = JObject.Parse(File.ReadAllText(Path.Combine(HostSession.AddInsFolder, "..", "examples", "cloudmodels.json")));
            var model = (JObject)models["models"][0];
            model["lastTimeModified"] = "2026-01-02T03:04:05";
            model["lastUserEdited"] = "ana";
            model["version"] = 7;
            model["pollFrequency"] = 0;
            m_models = new ModelServer(models, Service);
            m_models.Start();
            m_session = new HostSession(new StringWriter());
            // Subscribed before LoadAddIns so the single-call retrier is registered for every
            // client made afterwards.
            m_session.Application.ExtendedApiToConfigure += (sender, args) => args.Services.AddSingleton<IModelAccessRetrier>(new OnceRetrier());
            // The filter matches manifest file names without extension, keeping just the
            // configuration test's manifest and the worksharing clients add-in.
            m_session.LoadAddIns(HostSession.AddInsFolder, m => new[] { CloudConfigurationTests.Manifest, "Autodesk.Revit.CloudWorksharing.Clients" }.Contains(Path.GetFileNameWithoutExtension(m.File)));
            AdWebServicesBase.GetInstance().LoggedIn = true;
            ManageSSO.AccessToken = "token-1";
        }

        public void Dispose()
        {
            // Teardown runs in reverse of setup: login, session, both servers, then the journal
            // path and its temporary file.
            AdWebServicesBase.GetInstance().LoggedIn = false;
            m_session.Dispose();
            m_models.Dispose();
            m_config.Dispose();
            Autodesk.Revit.ApplicationServices.Journal.FilePath = m_oldJournal;
            File.Delete(m_journal);
        }

        private JObject Stored => (JObject)m_models.Models["models"][0];

        /// <summary>
        /// Read again on each access, so it includes every line written so far.
        /// </summary>
        private string Journal => File.ReadAllText(m_journal);

        /// <summary>
        /// Creating the client through the extended API services gives it the services registered
        /// at configuration, including the retrier.
        /// </summary>
        private T Client<T>() => m_session.Application.CreateInstanceWithExtendedApiServices<T>();

        [Fact]
        public void SyncStatusIsTheModelsLastSyncTimeInUtcAndItsUser()
        {
            var client = Client<ManagementServiceClient>();
            // The seeded time gains a Z to mark it as UTC, and the seeded user becomes modifiedBy.
            Assert.Equal("{\"modifiedDate\":\"2026-01-02T03:04:05Z\",\"modifiedBy\":\"ana\"}", client.getModelSWCStatusAsync("US", Project, Model).Result);
            // The status query is built on getModelAsync, which the journal records with both ids.
            Assert.Contains($"' Collaborate: ModelBrowserDB.C4R.ManagementServiceClient.getModelAsync: get model '{Model}' in project '{Project}'", Journal);

            // An unknown model: the model client's pipeline throws its error, which the awaited call hands on.
            var error = Assert.Throws<AggregateException>(() => client.getModelSWCStatusAsync("US", Project, Guid.NewGuid()).Result);
            Assert.IsType<DataStorageClient.Exceptions.CentralModelMissingException>(error.InnerException);
        }

        [Fact]
        public void PublishingPollsTheJobUntilItCompletesAndAnswersTheFirstReplyMarkedCompleted()
        {
            // publishPolls sets how many polls the server's publish job takes, so the client has
            // to poll more than once.
            Stored["publishPolls"] = 2;
            var result = JObject.Parse(Client<VersioningServiceClient>().publishModelLatestVersionWithLinks("US", Project, Model).Result);
            // Status 2 is the value in the reply the client answers with once the job completes.
            Assert.Equal(2, (int)result["Status"]);
            Assert.False(string.IsNullOrEmpty((string)result["JobId"]));
            // The published version is the seeded version 7, and the server leaves the job's polls
            // counter at -1.
            Assert.Equal(7, (int)Stored["publishedVersion"]);
            Assert.Equal(-1, (int)Stored["publishJob"]["polls"]);
        }

        [Fact]
        public void APublishDoneAtOnceAndThePublishedVersionComeAsJsonWithBareDates()
        {
            var client = Client<VersioningServiceClient>();
            var published = client.publishModelLatestVersionWithoutLinks("US", Project, Model).Result;
            // PublishedDate is a quoted run of digits rather than a formatted date.
            Assert.Matches("\"PublishedDate\":\"\\d+\"", published);
            Assert.Equal(7, (int)JObject.Parse(published)["Version"]);
            // A later publish-info query reports the same version with status 2.
            var info = JObject.Parse(client.getModelVersionPublishInfo("US", Project, Model).Result);
            Assert.Equal(7, (int)info["Version"]);
            Assert.Equal(2, (int)info["Status"]);
        }

        [Fact]
        public void AFailedPublishIsJournaledWithItsRequestIdAndThrows()
        {
            // A random model id is unknown to the server, so the publish gets NotFound.
            var other = Guid.NewGuid();
            var error = Assert.Throws<AggregateException>(() => Client<VersioningServiceClient>().publishModelLatestVersion("US", Project, other).Result);
            Assert.Equal("Failed to publish model latest version.", error.InnerException.Message);
            // The correlation id is matched by pattern because it changes per request; the doubled
            // braces escape {36} inside the interpolated string.
            Assert.Matches($"Collaborate: VersioningServiceClient.publishModelLatestVersion: CorrelationId: [0-9a-f-]{{36}} - Unable to publish model '{other}' in project '{Project}' to latest version, status is NotFound.", Journal);
        }

        [Fact]
        public void NoBim360AccountsWithoutACloudServer()
        {
            Assert.False(ModelBrowserDB.Utility.HasBIM360AccountsAsync().Result);
        }

        private class OnceRetrier : IModelAccessRetrier
        {
            /// <summary>
            /// Invokes the method exactly once with its arguments and wraps the single result in a
            /// list.
            /// </summary>
            public List<object> Retry(IModelAccessRetryAlgorithm retryAlgo, MulticastDelegate methodToRetry, params object[] methodArgs) =>
                new List<object> { methodToRetry.DynamicInvoke(methodArgs) };
        }
    }
}
