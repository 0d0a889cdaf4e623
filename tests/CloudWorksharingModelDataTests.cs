/*
 * Runs the model data services through the test host against two local servers. A configuration
 * server points its first region's model and model-permission endpoints at a model server seeded
 * from examples/cloudmodels.json. Tests steer that server by editing the stored model's JSON and
 * read their effects back from it. PatientModelAccessService settings are static, so the
 * constructor shortens them and clears recorded waits before each test, and Dispose restores them.
 * The collection attribute keeps this collection's tests from running at the same time.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Autodesk.C4R.Model.Client;
using Autodesk.C4R.Model.Client.DataContracts;
using Autodesk.Revit;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.CloudWorksharing.ModelData;
using Autodesk.Revit.CloudWorksharing.ModelData.Retries;
using Autodesk.Revit.CloudWorksharing.Shared;
using Autodesk.Revit.DB.Collaborate;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken;
using CloudConfigService;
using CloudModelService;
using DataStorageClient.Exceptions;
using DataStorageServices;
using Host;
using Newtonsoft.Json.Linq;
using PacService;
using Xunit;

namespace Tests
{
    /// <summary>Part 026 through the start: its access retrier and contention retry under part 010's model clients, and the retry rules.</summary>
    [Collection("CloudConfiguration")]
    public class CloudWorksharingModelDataTests : IDisposable
    {
        /// <summary>
        /// GUIDs of the project and model the seeded server is expected to hold; Metadata defaults
        /// to them.
        /// </summary>
        private const string Project = "6f1c2a10-0000-4000-8000-000000000001";
        private const string Model = "9b7d3e20-0000-4000-8000-000000000002";
        /// <summary>
        /// Local address of the model server; the configuration points the first region's endpoints
        /// here.
        /// </summary>
        private static readonly Uri ModelService = new Uri("http://localhost:48089/");

        /// <summary>
        /// Gathers the host session's log, which tests check for registration lines.
        /// </summary>
        private readonly StringWriter m_output = new StringWriter();
        private readonly ConfigServer m_config;
        private readonly ModelServer m_models;
        private readonly HostSession m_session;

        /// <summary>
        /// Runs before each test, because xUnit makes a new instance of the class per test.
        /// </summary>
        public CloudWorksharingModelDataTests()
        {
            var config = CloudConfigurationTests.Config();
            // Both endpoints of the first region go to the local model server; only the model
            // endpoint gets the path "model".
            config["rcm"]["regions"][0]["endpoints"]["modelPermissions"] = new JObject { ["scheme"] = ModelService.Scheme, ["host"] = ModelService.Host, ["port"] = ModelService.Port };
            config["rcm"]["regions"][0]["endpoints"]["model"] = new JObject { ["scheme"] = ModelService.Scheme, ["host"] = ModelService.Host, ["port"] = ModelService.Port, ["path"] = "model" };
            m_config = CloudConfigurationTests.Serve(config);
            // The server's data comes from examples/cloudmodels.json, one folder above the add-ins
            // folder.
            m_models = new ModelServer(JObject.Parse(File.ReadAllText(Path.Combine(HostSession.AddInsFolder, "..", "examples", "cloudmodels.json"))), ModelService);
            m_models.Start();
            m_session = TestHost.Start(m_output, CloudConfigurationTests.Manifest, "Autodesk.Revit.CloudWorksharing.Clients",
                "Autodesk.Revit.CloudWorksharing.DocumentManagement", "Autodesk.Revit.CloudWorksharing.ModelData");
            // This login state is shared and static, and Dispose logs out again.
            AdWebServicesBase.GetInstance().LoggedIn = true;
            ManageSSO.UserId = "user-1";
            ManageSSO.AccessToken = "token-1";
            // Ten milliseconds between attempts and at most four attempts keep the contention
            // tests quick. Waits is cleared because it is static and collects entries across
            // tests.
            PatientModelAccessService.RetryInterval = TimeSpan.FromMilliseconds(10);
            PatientModelAccessService.MaxAttempts = 4;
            PatientModelAccessService.Waits.Clear();
        }

        /// <summary>
        /// Puts back a one-second interval and ten attempts, then closes the session before the
        /// servers it calls.
        /// </summary>
        public void Dispose()
        {
            AdWebServicesBase.GetInstance().LoggedIn = false;
            PatientModelAccessService.RetryInterval = TimeSpan.FromSeconds(1);
            PatientModelAccessService.MaxAttempts = 10;
            m_session.Dispose();
            m_models.Dispose();
            m_config.Dispose();
        }

        /// <summary>
        /// Looks up a service that the started add-ins registered with the host application.
        /// </summary>
        private T Service<T>() => m_session.Application.GetExtendedApiService<T>();

        /// <summary>
        /// The first model in the server's "models" array, edited live: tests set fields on it to
        /// steer the server's answers and read fields back to see what their calls did.
        /// </summary>
        private JObject Stored => (JObject)m_models.Models["models"][0];

        /// <summary>
        /// Asks for the model's users with a contention retry algorithm attached under the
        /// "ModelAccessContentionRetryAlgo" request property. Its label, "Read users", appears in
        /// PatientModelAccessService.Waits once per wait. Blocking with GetAwaiter().GetResult()
        /// rethrows the original exception rather than an AggregateException, so callers can assert
        /// its exact type.
        /// </summary>
        private GetUsersWithPermissionsResponse UsersWithContentionRetry()
        {
            var request = new GetUsersWithPermissionsRequest { ProjectGuid = new Guid(Project), ModelGuid = new Guid(Model) };
            request.Properties["ModelAccessContentionRetryAlgo"] =
                Service<IModelAccessRetryAlgorithmFactory>().CreateModelAccessContentionRetryAlgo(new Metadata(), null, "Read users");
            return Service<ICloudWorksharingClientProvider<IModelPermissionClient>>().GetClient("US").GetUsersWithPermissionsAsync(request, CancellationToken.None).GetAwaiter().GetResult();
        }

        [Fact]
        public void BusyModelIsWaitedForThroughTheStartedRetrier()
        {
            Assert.Contains("extended API: registers IModelAccessRetrier as ModelAccessRetrier", m_output.ToString());
            // With "busy" at 2, the test expects two busy answers before the users come back,
            // hence two recorded waits named "Read users".
            Stored["busy"] = 2;
            var response = UsersWithContentionRetry();
            Assert.Equal(new[] { "ana", "ben" }, response.Users.Select(u => u.UserName));
            Assert.Equal(new[] { "Read users", "Read users" }, PatientModelAccessService.Waits);
        }

        [Fact]
        public void WaitDismissedAfterTheLastAttemptEndsInContention()
        {
            // Four attempts are allowed, so three waits fall between them. "busy" is expected to
            // drop from 10 to 6, one per attempt, and the last attempt still meets contention.
            Stored["busy"] = 10;
            Assert.Throws<CentralModelAccessContentionException>(() => UsersWithContentionRetry());
            Assert.Equal(3, PatientModelAccessService.Waits.Count);
            Assert.Equal(6, (int)Stored["busy"]);
        }

        /// <summary>A call that fails the given times with the fault, then answers.</summary>
        private class FailingCall<TFault> where TFault : new()
        {
            /// <summary>
            /// Post-decremented on each call. With 2, calls one and two throw and call three
            /// answers; with int.MaxValue, every call in a test throws.
            /// </summary>
            private int m_failures;
            /// <summary>
            /// Total number of calls, failed ones included.
            /// </summary>
            public int Calls;

            public FailingCall(int failures) => m_failures = failures;

            public string Read(ServiceModelSessionToken token)
            {
                Calls++;
                if (m_failures-- > 0)
                    throw new FaultException<TFault>(new TFault(), new FaultReason(typeof(TFault).Name));
                return "read " + token.UserName;
            }
        }

        /// <summary>
        /// A session token for user "ana" on the test project; Read echoes its user name.
        /// </summary>
        private static ServiceModelSessionToken Token() => new ServiceModelSessionToken(null, "ana", "ana", "", "machine", "", "", "", Project);

        [Fact]
        public void ContentionFaultIsRetriedThenDismissedAsItsMappedException()
        {
            var retry = new Retry(new GeneralRetryAlgo(5), true);
            var call = new FailingCall<ModelAccessContentionFault>(2);
            // The using scope attaches the contention algorithm to the retry only for the call
            // inside it.
            using (new PatientOperationRetry(retry, new ModelAccessContentionRetryAlgo(Token(), "Begin read", null)))
                Assert.Equal("read ana", retry.FuncWith1Params<string, ServiceModelSessionToken>(call.Read, Token()));
            // Two contention faults followed by an answer make three calls.
            Assert.Equal(3, call.Calls);

            var busy = new FailingCall<ModelAccessContentionFault>(int.MaxValue);
            using (new PatientOperationRetry(retry, new ModelAccessContentionRetryAlgo(Token(), "Begin read", null)))
                Assert.Throws<CentralModelAccessContentionRetryDismissedException>(() => retry.FuncWith1Params<string, ServiceModelSessionToken>(busy.Read, Token()));
            // A call that always meets contention is dismissed after four calls. That is the same
            // count as MaxAttempts set in the constructor, though the general algorithm was given
            // 5.
            Assert.Equal(4, busy.Calls);
        }

        [Fact]
        public void ModelMissingFaultIsNotRetried()
        {
            var retry = new Retry(new GeneralRetryAlgo(5), true);
            var call = new FailingCall<Autodesk.Revit.RS.Common.ClientServer.DataContract.Model.ModelMissingFault>(1);
            // No contention scope is open here, and the missing-model fault maps to
            // CentralModelMissingException on the first failure.
            Assert.Throws<CentralModelMissingException>(() => retry.FuncWith1Params<string, ServiceModelSessionToken>(call.Read, Token()));
            Assert.Equal(1, call.Calls);
        }

        [Fact]
        public void ASingleUserSessionIsHeldByTheLocalCopyThatBeganItUntilItEndsOrIsInvalidated()
        {
            // "mine" keeps the empty local id, while "other" gets a fresh one, so the two count as
            // different local copies of the same model.
            var sessions = Service<ISingleUserCloudModelService>();
            var mine = new Metadata();
            var other = new Metadata { LocalModelGuid = Guid.NewGuid() };
            // An empty owner means no session is held.
            Assert.Equal(string.Empty, sessions.CheckSingleUserModelSessionOwner(mine));
            sessions.BeginSingleUserModelSession(mine);
            var owner = sessions.CheckSingleUserModelSessionOwner(mine);
            Assert.NotEmpty(owner);
            // Another local copy can't begin one, nor end this one.
            Assert.ThrowsAny<Exception>(() => sessions.BeginSingleUserModelSession(other));
            // Ending from the wrong local copy does not throw, and the owner stays as it was.
            sessions.EndSingleUserModelSession(other);
            Assert.Equal(owner, sessions.CheckSingleUserModelSessionOwner(mine));
            sessions.EndSingleUserModelSession(mine);
            Assert.Equal(string.Empty, sessions.CheckSingleUserModelSessionOwner(mine));

            // The session of "mine" ended above, so "other" may now begin one.
            sessions.BeginSingleUserModelSession(other);
            // Invalidation clears the stored session whichever local copy holds it. The owner
            // string it returns matches the one reported while "mine" held the session.
            Assert.Equal(owner, sessions.InvalidateSingleUserModelSession(mine));
            Assert.Null(Stored["singleUserSession"]);
            // A model the service does not know is missing.
            Assert.Throws<CentralModelMissingException>(() => sessions.CheckSingleUserModelSessionOwner(new Metadata { CentralModelGuid = Guid.NewGuid() }));
        }

        [Fact]
        public void TheModelIsUpToDateWhileNoLaterVersionWasSynchronized()
        {
            var read = Service<IModelDataReadService>();
            // The stored version equals Metadata's LatestVersionNumber of 3, so the local copy
            // counts as current.
            Stored["version"] = 3;
            Assert.True(read.ModelExists(new Metadata()));
            Assert.True(read.IsUpToDate(new Metadata()));
            Assert.Equal(Autodesk.Revit.CloudWorksharing.ModelData.DataContracts.ModelDataState.UpToDate, read.GetModelStates(new Metadata()).DataState);
            // Version 4 is now above the local copy's 3, so the copy is out of date.
            Stored["version"] = 4;
            // "syncQueue" on the stored model shows up as the SyncQueueEnabled runtime state.
            Stored["syncQueue"] = true;
            Assert.False(read.IsUpToDate(new Metadata()));
            var states = read.GetModelStates(new Metadata());
            Assert.Equal(Autodesk.Revit.CloudWorksharing.ModelData.DataContracts.ModelDataState.OutOfDate, states.DataState);
            Assert.Equal(Autodesk.Revit.CloudWorksharing.ModelData.DataContracts.ModelRuntimeState.SyncQueueEnabled, states.RuntimeState);
            // Unlike the session check, an unknown central model answers false here rather than
            // throwing.
            Assert.False(read.ModelExists(new Metadata { CentralModelGuid = Guid.NewGuid() }));
        }

        [Fact]
        public void AJobOnTheActiveCloudModelIsHandedItsMetadataByTheHost()
        {
            // The local copy knows version 3 of its central (the host's cloud cache).
            m_session.Open(new JObject
            {
                ["central"] = new JObject { ["cloud"] = true, ["region"] = "US", ["projectGuid"] = Project, ["modelGuid"] = Model },
                ["cloudCentralModels"] = new JArray { new JObject { ["modelGuid"] = Model, ["version"] = 3, ["episode"] = Guid.Empty } },
            });
            // The host's cached version 3 is compared with the stored version: 3 reads as up to
            // date, and the 4 set below does not.
            Stored["version"] = 3;
            // Run executes a named job on the open document and returns its answer as text.
            Assert.Equal("true", m_session.Run("IModelDataReadService.ModelExists"));
            Assert.Equal("true", m_session.Run("IModelDataReadService.IsUpToDate"));
            Stored["version"] = 4;
            Assert.Equal("false", m_session.Run("IModelDataReadService.IsUpToDate"));
            // CloudCentralModels.Latest is static, so this model's entry is removed to keep it out
            // of later tests.
            CloudCentralModels.Latest.Remove(new Guid(Model));
        }

        [Fact]
        public void AReadBringsTheStoredPartsNewerThanTheLocalCopyThroughTheirSignedAddresses()
        {
            Stored["version"] = 5;
            // The model is at version 5 and its parts are at revisions 2, 5 and 4. Only 5 and 4
            // lie above the local 3, so global.dat and worksets.dat come back.
            Stored["resources"] = new JArray
            {
                new JObject { ["type"] = 2, ["number"] = 1, ["revision"] = 2, ["fileName"] = "elements-1.dat", ["content"] = new JObject { ["elements"] = new JArray(301, 302) } },
                new JObject { ["type"] = 0, ["number"] = 0, ["revision"] = 5, ["fileName"] = "global.dat", ["content"] = new JObject { ["name"] = "Tower" } },
                new JObject { ["type"] = 4, ["number"] = 0, ["revision"] = 4, ["fileName"] = "worksets.dat", ["content"] = new JObject { ["worksets"] = new JArray(7) } },
            };
            var read = Service<IModelDataReadService>();
            var mine = new Metadata { LocalModelGuid = Guid.NewGuid() };
            // The third item of the result is unused. The token ties the later reads and the end
            // of the read to this one.
            var (resources, token, _) = read.BeginReadData(null, mine, Autodesk.Revit.CloudWorksharing.ModelData.DataContracts.ReadDataOption.LatestRevisions);
            // The local copy stands at version 3: the part of revision 2 it has already.
            Assert.Equal(new[] { "global.dat", "worksets.dat" }, resources.Select(r => r.Item1.ResourceFileName).OrderBy(n => n));
            // Beginning a read adds one entry to the model's readers.
            Assert.Single(Stored["readers"]);

            // One download helper is made for the whole set and shared by each ReadData below.
            var helper = read.CreateResourceDownloadHelper(resources, token);
            // A fresh temporary folder per run, so files from earlier runs can't satisfy the
            // checks.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "read026-" + Guid.NewGuid().ToString("N"))).FullName;
            foreach (var resource in resources)
                read.ReadData(mine, token, resource.Item1, Path.Combine(folder, resource.Item1.ResourceFileName), helper);
            // The downloaded files hold the stored "content" objects as JSON.
            Assert.Equal("Tower", (string)JObject.Parse(File.ReadAllText(Path.Combine(folder, "global.dat")))["name"]);
            Assert.Equal(7, (int)JObject.Parse(File.ReadAllText(Path.Combine(folder, "worksets.dat")))["worksets"][0]);

            // Ending the read empties readers, and afterwards the clients list holds exactly this
            // local copy's id.
            read.EndReadData(null, mine, token, mine.LocalModelGuid);
            Assert.Empty(Stored["readers"]);
            Assert.Equal(new[] { mine.LocalModelGuid }, Stored["clients"].Select(c => (Guid)c));
        }

        [Fact]
        public void ACachedModelFileIsMadeFromTheCentralModelsStoredParts()
        {
            // The model is at version 2, with parts at revisions 1 and 2.
            Stored["version"] = 2;
            Stored["resources"] = new JArray
            {
                new JObject { ["type"] = 0, ["number"] = 0, ["revision"] = 1, ["fileName"] = "global.dat", ["content"] = new JObject { ["name"] = "Tower" } },
                new JObject { ["type"] = 2, ["number"] = 1, ["revision"] = 2, ["fileName"] = "elements-1.dat", ["content"] = new JObject { ["elements"] = new JArray(301) } },
            };
            // A fresh folder per run, which later also holds the early and blocked files and the
            // CentralCache folder.
            var file = Path.Combine(Path.GetTempPath(), "cache026-" + Guid.NewGuid().ToString("N"), "tower.rvt");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // The final argument true lets an existing file be overwritten. Passed as false
            // further down, the same call must fail on the file that now exists.
            Service<Autodesk.Revit.CloudWorksharing.ModelData.CollaborationCache.ICollaborationCacheService>().CreateRvtFileFromCentralModel(file, "US", new Guid(Project), new Guid(Model), false, true);
            // The file made is read as a zip archive, whose entries are the stored parts under
            // their file names.
            using (var archive = System.IO.Compression.ZipFile.OpenRead(file))
                Assert.Contains("elements-1.dat", archive.Entries.Select(e => e.FullName));
            // At timeline version 1 the model had only its first part.
            var early = Path.Combine(Path.GetDirectoryName(file), "tower-v1.rvt");
            // This overload takes a timeline version, here 1. global.dat has revision 1 and is
            // kept, while elements-1.dat has revision 2 and is left out.
            Service<Autodesk.Revit.CloudWorksharing.ModelData.CollaborationCache.ICollaborationCacheService>().CreateRvtFileFromCentralModel(early, "US", new Guid(Project), new Guid(Model), 1, false, true);
            using (var archive = System.IO.Compression.ZipFile.OpenRead(early))
                Assert.Equal(new[] { "global.dat" }, archive.Entries.Select(e => e.FullName).Where(n => n.EndsWith(".dat")));
            // An existing file is kept unless it may be overwritten.
            Assert.ThrowsAny<Exception>(() => Service<Autodesk.Revit.CloudWorksharing.ModelData.CollaborationCache.ICollaborationCacheService>().CreateRvtFileFromCentralModel(file, "US", new Guid(Project), new Guid(Model), false, false));
            // A model file that can't be made there fails after one retry, not retried for ever.
            var blocked = Path.Combine(Path.GetDirectoryName(file), "blocked.rvt");
            // A directory takes the path CentralCache/blocked.rvt beside the target, so no file
            // can be created at that path.
            Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(file), "CentralCache", "blocked.rvt"));
            // Runs on a task so the wait below can put a time limit on it.
            var making = System.Threading.Tasks.Task.Run(() => Service<Autodesk.Revit.CloudWorksharing.ModelData.CollaborationCache.ICollaborationCacheService>().CreateRvtFileFromCentralModel(blocked, "US", new Guid(Project), new Guid(Model), false, true));
            // Wait throws AggregateException only if the task faulted within 30 seconds. Had it
            // still been running, Wait would return false and Assert.Throws would fail, so this
            // also proves the retries end.
            Assert.Throws<AggregateException>(() => making.Wait(TimeSpan.FromSeconds(30)));
        }

        [Fact]
        public void AStreamFileInThePacCacheIsCopiedInsteadOfDownloaded()
        {
            var read = Service<IModelDataReadService>();
            var episode = Guid.NewGuid();
            // The private static field _localCachePath holds the cache root. It is read by
            // reflection to place a file where the service looks.
            var root = (string)typeof(Autodesk.Revit.CloudWorksharing.ModelData.PacCache.PacCacheService)
                .GetField("_localCachePath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            // Cached files sit under folders for the root, project, model and episode, then the
            // file name.
            var cached = Path.Combine(root, Project, Model, episode.ToString(), "elements-1.dat");
            Directory.CreateDirectory(Path.GetDirectoryName(cached));
            File.WriteAllText(cached, "cached");
            var target = Path.Combine(Path.GetTempPath(), "pac026-" + Guid.NewGuid().ToString("N"), "elements-1.dat");
            // The signed address serves no such part: only the cache can answer.
            var signed = new Uri(ModelService, $"data/{Project}/{Model}/elements-1.dat");
            // This ReadData overload takes the file name, episode and signed address directly.
            // Since the file is cached, its content is copied to the target.
            read.ReadData(new Metadata(), "elements-1.dat", episode, signed, target);
            Assert.Equal("cached", File.ReadAllText(target));
            // A cached file still being written (a .tmp beside it) is not taken: the part is downloaded, and here that fails.
            File.WriteAllText(cached + ".tmp", string.Empty);
            Assert.ThrowsAny<Exception>(() => read.ReadData(new Metadata(), "elements-1.dat", episode, signed, target + ".2"));
            // The failed download leaves no file at the target.
            Assert.False(File.Exists(target + ".2"));
        }

        [Fact]
        public void AStreamFileAskedForIsFetchedIntoThePacCacheForTheSynchronizingEpisode()
        {
            // The only stored part, with no type, number or revision.
            Stored["resources"] = new JArray { new JObject { ["fileName"] = "elements-1.dat", ["content"] = new JObject { ["elements"] = new JArray(301) } } };
            // A local stream-file cache service over the default cloud cache root that fetches
            // from the model server. Its endpoint is read from the "PacServiceEndpoint" app
            // setting.
            using (var service = new PacServer(LocalCloudCache.getDefaultRootPath(), ModelService, new Uri(ConfigurationManager.AppSettings["PacServiceEndpoint"])))
            {
                service.Start();
                var pac = Service<Autodesk.Revit.CloudWorksharing.ModelData.PacCache.IPacCacheService>();
                var episode = Guid.NewGuid();
                var target = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pac026-" + Guid.NewGuid().ToString("N"))).FullName, "elements-1.dat");
                // Announces a sync for a fresh local id, the new episode and version 3.
                pac.SendBeginSyncActivity("US", new Guid(Project), new Guid(Model), Guid.NewGuid(), episode, 3, null, ReadDataOption.LatestRevisions);
                // Nothing is cached for the episode yet, so no copy is made.
                Assert.False(pac.CopyStreamFile(new Guid(Project), new Guid(Model), episode, "elements-1.dat", target));
                pac.SendDownloadStreamFileActivity("US", new Guid(Project), new Guid(Model), "elements-1.dat");
                // After the download is requested, the copy is polled up to 100 times, 50 ms
                // apart, for about five seconds in all, until it succeeds.
                for (var wait = 0; wait < 100 && !pac.CopyStreamFile(new Guid(Project), new Guid(Model), episode, "elements-1.dat", target); wait++)
                    Thread.Sleep(50);
                Assert.Equal(301, (int)JObject.Parse(File.ReadAllText(target))["elements"][0]);
            }
        }

        [Fact]
        public void AWriteIsBegunFromTheModelsVersionByOneWriterAndCommittedAsTheNextVersion()
        {
            // The model stands at version 3, so the next version is 4.
            Stored["version"] = 3;
            var write = Service<IModelDataWriteService>();
            var mine = new Metadata { LocalModelGuid = Guid.NewGuid() };
            // The token from a begun write is needed to abort or commit it.
            var token = write.BeginWriteData(null, mine, 4);
            // A second writer waits for the first, and here gives up.
            Assert.ThrowsAny<Exception>(() => write.BeginWriteData(null, new Metadata(), 4));
            // Aborting clears the stored writer, so the same local copy can begin again.
            write.AbortWriteData(mine, token);
            Assert.Null(Stored["writer"]);

            token = write.BeginWriteData(null, mine, 4);
            // The part is an element table numbered 1, carrying revision and version 4, the
            // version being written.
            var part = new Autodesk.Revit.CloudWorksharing.ModelData.DataContracts.ModelDataResource
            {
                Id = new Autodesk.Revit.CloudWorksharing.ModelData.DataContracts.ModelDataResourceId(Autodesk.Revit.CloudWorksharing.ModelData.DataContracts.ModelDataResourceType.ElementTable, 1),
                Name = "elements-1.dat", Revision = 4, Version = 4, ResourceObject = "elements-1-v4",
            };
            // The part goes to the storage service under the temporary credentials the model service hands out.
            var local = Path.Combine(Path.GetTempPath(), "write026-" + Guid.NewGuid().ToString("N") + ".dat");
            File.WriteAllText(local, "{\"elements\":[301,305]}");
            // The upload task is waited on so the stored content is in place before the commit.
            write.GetWriteDataTask(mine, write.GetWriteDataCredentials(mine), part, local, new CancellationTokenSource()).Wait();
            // The commit returns the central model's id and makes version 4 current.
            Assert.Equal(new Guid(Model), write.CommitWriteData(null, mine, token, new[] { part }, 4, Guid.NewGuid(), true, string.Empty, string.Empty, "sync"));
            Assert.Equal(4, (int)Stored["version"]);
            // Exactly one stored part remains, and it holds the uploaded file's JSON.
            Assert.Equal("elements-1.dat", (string)Stored["resources"].Single()["fileName"]);
            Assert.Equal(new[] { 301, 305 }, Stored["resources"].Single()["content"]["elements"].Values<int>());
            // A local copy behind the model's version must synchronize before it writes.
            Assert.ThrowsAny<Exception>(() => write.BeginWriteData(null, mine, 5));
        }

        [Fact]
        public void ANewCloudModelIsCreatedOnceAndALocalCopyRegistersAndSynchronizesWithIt()
        {
            var write = Service<IModelDataWriteService>();
            // A central id the server does not know yet, and a fresh local id.
            var created = new Metadata { CentralModelGuid = Guid.NewGuid(), LocalModelGuid = Guid.NewGuid() };
            // The second argument true marks the model as single-user, as the stored "singleUser"
            // shows.
            Assert.Equal(created.CentralModelGuid, write.CreateModel(created, true));
            var model = m_models.Models["models"].Single(m => (Guid)m["modelGuid"] == created.CentralModelGuid);
            Assert.True((bool)model["singleUser"]);
            // Creating the same model a second time fails.
            Assert.ThrowsAny<Exception>(() => write.CreateModel(created, false));

            var read = Service<IModelDataReadService>();
            // Registration adds the local id to the model's clients, and Guid.Empty is rejected
            // with ArgumentException.
            read.RegisterClientModelId(created, created.LocalModelGuid);
            Assert.Equal(new[] { created.LocalModelGuid }, model["clients"].Select(c => (Guid)c));
            Assert.Throws<ArgumentException>(() => read.RegisterClientModelId(created, Guid.Empty));
            // Starting a sync records the local id under "syncing".
            write.StartSyncWithCentralAsync(created).Wait();
            Assert.Equal(created.LocalModelGuid, (Guid)model["syncing"]);

            // Its first save: begun, the model file uploaded under the save's credentials, committed as version 1.
            var local = Path.Combine(Path.GetTempPath(), "save026-" + Guid.NewGuid().ToString("N") + ".rvt");
            File.WriteAllText(local, "{\"model\":\"central\"}");
            // A save of version 1, whose token is passed to both the upload and the commit.
            var save = write.BeginSave(created, 1, true);
            // The file is stored under the name given, central.rvt.
            Assert.True(write.UploadFile(created, save, local, "central.rvt"));
            // The commit makes version 1 current and returns the central id.
            Assert.Equal(created.CentralModelGuid, write.CommitSave(created, save, 1, Guid.NewGuid(), string.Empty, "Central", "first save", true));
            Assert.Equal(1, (int)model["version"]);
            Assert.Equal("{\"model\":\"central\"}", (string)model["savedFiles"]["central.rvt"]);
            // A permissions file that meets a busy model fails as the model being busy.
            model["busy"] = 100;
            // With "busy" at 100, an upload of ElementPermissions.dat fails as
            // ServerModelLockBusyException, while central.rvt above went through with the model
            // not marked busy.
            Assert.Throws<ServerModelLockBusyException>(() => write.UploadFile(created, save, local, "ElementPermissions.dat"));
        }

        /// <summary>What the host hands in about the open local copy of the cloud model.</summary>
        private class Metadata : ILocalDocumentMetadataAccessor
        {
            public Guid LatestEpisodeGuid => Guid.Empty;
            /// <summary>
            /// The local copy is always at version 3, and tests compare stored versions and part
            /// revisions against it.
            /// </summary>
            public int LatestVersionNumber => 3;
            public string LatestVersionUrn => null;
            public string Region => "US";
            public Guid ProjectGuid => new Guid(Project);
            /// <summary>
            /// Defaults to the test model; tests point it elsewhere to reach an unknown or newly
            /// created model.
            /// </summary>
            public Guid CentralModelGuid { get; set; } = new Guid(Model);
            /// <summary>
            /// Stays empty unless a test gives the local copy its own id.
            /// </summary>
            public Guid LocalModelGuid { get; set; } = Guid.Empty;
        }
    }
}
