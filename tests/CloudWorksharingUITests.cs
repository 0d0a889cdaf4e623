/*
 * Tests a cloud-worksharing UI add-in inside a scripted host session. Most tests go through
 * WithPart. It serves a cloud configuration and a local management gateway, builds the add-in's
 * application object by reflection and wires its handlers, external event, login observer and
 * commands onto the session. It then loads the other cloud add-ins, runs the test and resets the
 * shared sign-in state. The reload-bar tests skip WithPart: they drive RLOpenMergeProgressHandler
 * directly by raising synchronization and progress events in a fixed order and checking the
 * fractions it reports. Several tests assert that a run stops where a WPF window would be made.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Autodesk.Revit;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.CloudWorksharing.UI;
using Autodesk.Revit.CloudWorksharing.UI.Activities;
using Autodesk.Revit.CloudWorksharing.UI.DataOperations;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Collaborate;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.DB.ExternalService.ExternalServices;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using CloudManagementService;
using Host;
using Newtonsoft.Json.Linq;
using PubnubApi;
using Xunit;

namespace Tests
{
    public class CloudWorksharingUITests
    {
        /// <summary>
        /// Local address the ManagementServer listens on; tests point the configuration's gateway
        /// or mgmt endpoint at it so the add-in's calls land here.
        /// </summary>
        private static readonly Uri Gateway = new Uri("http://localhost:48117/");
        /// <summary>
        /// Found by name in the assembly that defines OpenModelScope; every field and method of the
        /// add-in object used below is reached through reflection on this type.
        /// </summary>
        private static readonly Type UiApplication = typeof(OpenModelScope).Assembly.GetType("Autodesk.Revit.CloudWorksharing.UI.CloudWorksharingUiApplication");
        /// <summary>
        /// Instance members of either visibility, so the add-in's private fields and methods can be
        /// read, set and invoked.
        /// </summary>
        private const BindingFlags Own = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        /// <summary>
        /// File names, without extension, that LoadAddIns accepts; any other add-in in the host's
        /// folder is skipped.
        /// </summary>
        private static readonly string[] CloudParts = { CloudConfigurationTests.Manifest, "Autodesk.Revit.ApplicationExtensions", "Autodesk.Revit.CloudWorksharing.Clients",
            "Autodesk.Revit.DocumentExtensions", "Autodesk.Revit.CloudWorksharing.DocumentExtensions", "Autodesk.Revit.CloudWorksharing.ModelData",
            "Autodesk.Revit.CloudWorksharing.ModelEditingPermissions", "Autodesk.Revit.CloudWorksharing.DocumentManagement" };

        /// <summary>
        /// Starts the cloud parts with part 017 joined as its OnStartup joins it past its first line (the open-model observer made there
        /// holds a WPF window, which Mono lacks: the start test): its handlers, its finishing event and sign-in observer, its own
        /// command and extended-API registrations; the host then configures the extended API and raises ApplicationInitialized.
        /// </summary>
        private static void WithPart(Action<HostSession, StringWriter> test, JObject config = null, JObject gateway = null)
        {
            // Collects the host's log; tests read it to see which events, handlers and external
            // events ran.
            var output = new StringWriter();
            // The observer starts from the current SSO validity; the same instance is stored in
            // the add-in and registered with AdWebServicesBase, and it is removed by its id in the
            // finally block.
            var login = new CollaborateLoginObserver(ManageSSO.isLoginValid());
            // The nested usings dispose in reverse: the session first, then the management server,
            // then the configuration server.
            using (CloudConfigurationTests.Serve(config ?? CloudConfigurationTests.Config()))
            using (var management = new ManagementServer(gateway ?? new JObject(), Gateway))
            using (var session = new HostSession(output))
            {
                // Started before any add-in loads, so requests made once the parts are up can be
                // answered.
                management.Start();
                var revitApp = session.UIControlledApplication;
                // The non-public constructor is allowed by the true argument; the add-in's
                // OnStartup is never called, and the lines below repeat its wiring on the session.
                var app = Activator.CreateInstance(UiApplication, true);
                // Gives the add-in object the session's controlled application, as its startup
                // would.
                UiApplication.GetField("mRevitApp", Own).SetValue(app, revitApp);
                // Handler binds the add-in's own instance methods by name, so these subscriptions
                // call straight into its private code.
                revitApp.ViewActivated += Handler<ViewActivatedEventArgs>(app, "revitApp_ViewActivated");
                revitApp.Idling += Handler<IdlingEventArgs>(app, "BeginInitNotification");
                // The finishing handler is a private nested type; its collabApp field must point
                // back at the add-in object before it is wrapped in an ExternalEvent.
                var finish = Activator.CreateInstance(UiApplication.GetNestedType("ExternalEventFinishInitNotificationHandler", BindingFlags.NonPublic), true);
                finish.GetType().GetField("collabApp").SetValue(finish, app);
                // The sign-in test waits for the host's log line saying this external event ran.
                UiApplication.GetField("mFinishInitEvent", Own).SetValue(app, ExternalEvent.Create((IExternalEventHandler)finish));
                UiApplication.GetField("mLoginObserver", Own).SetValue(app, login);
                // Registering the observer lets a later SignIn reach the add-in, which the sign-in
                // test relies on.
                AdWebServicesBase.GetInstance().AddObserver(login);
                // Both commands are registered before the add-ins load; the command tests later
                // run them by their ids through session.Run.
                UiApplication.GetMethod("RegisterSyncQueueCommand", Own).Invoke(app, new object[] { revitApp });
                UiApplication.GetMethod("RegisterExportViewSelectorCommand", Own).Invoke(app, new object[] { revitApp });
                // Subscribed before LoadAddIns, which configures the extended API and raises
                // ApplicationInitialized; a handler added afterwards would miss both.
                revitApp.ControlledApplication.ExtendedApiToConfigure += Handler<ExtendedApiToConfigureEventArgs>(app, "ConfigureExtendedApi");
                revitApp.ControlledApplication.ApplicationInitialized += Handler<ApplicationInitializedEventArgs>(app, "HandleApplicationInitialized");
                // Only add-ins whose file name is in CloudParts are loaded.
                session.LoadAddIns(HostSession.AddInsFolder, m => Array.IndexOf(CloudParts, Path.GetFileNameWithoutExtension(m.File)) >= 0);
                try
                {
                    test(session, output);
                }
                finally
                {
                    // The indicator and the sign-in state are static, so they are reset even when
                    // the test throws; otherwise a later test would start signed in with a stale
                    // observer.
                    WorksharingActivityIndicator.Cleanup();
                    AdWebServicesBase.GetInstance().RemoveObserver(login.GetId());
                    AdWebServicesBase.GetInstance().LoggedIn = false;
                }
            }
        }

        /// <summary>
        /// Delegate.CreateDelegate looks up an instance method by name on app and throws if none
        /// matches the EventHandler&lt;T&gt; signature.
        /// </summary>
        private static EventHandler<T> Handler<T>(object app, string method) => (EventHandler<T>)Delegate.CreateDelegate(typeof(EventHandler<T>), app, method);

        /// <summary>
        /// Host model description with one view, Level 1, and a cloud central path; the model's URN
        /// is "urn:" followed by the model GUID, as the channel log line in the sign-in test shows.
        /// </summary>
        private static JObject CloudModel(string title, Guid project, Guid model) => new JObject
        {
            ["title"] = title,
            ["elements"] = new JArray(new JObject { ["class"] = "View", ["name"] = "Level 1" }),
            ["central"] = new JObject { ["cloud"] = true, ["region"] = "US", ["projectGuid"] = project, ["modelGuid"] = model, ["modelUrn"] = "urn:" + model },
        };

        /// <summary>Idles as the host does until the condition holds (the cloud calls answer on other threads).</summary>
        private static void IdleUntil(HostSession session, Func<bool> done)
        {
            // At most 400 rounds of idling plus a 50 ms sleep, about 20 seconds, before giving up.
            for (var tries = 0; tries < 400 && !done(); tries++)
            {
                session.Idle();
                Thread.Sleep(50);
            }
            // The host's log is the failure message, so a timeout shows what did run.
            Assert.True(done(), session.Output.ToString());
        }

        /// <summary>
        /// The add-in is loaded by its own manifest here, unlike WithPart, so its full startup
        /// runs.
        /// </summary>
        [Fact]
        public void TheStartLoadsThePartAndUnderMonoStopsAtItsOpenModelWindow()
        {
            var output = new StringWriter();
            // The log is read only after the host is disposed; only the message prefix is
            // asserted, since the text after it varies.
            using (TestHost.Start(output, "Autodesk.Revit.CloudWorksharing.UI"))
            {
            }
            // The open-model observer it makes first holds a WPF window: Mono has none (the load error's text depends on what failed to load before).
            Assert.Contains("add-in CloudWorksharingUI: Autodesk.Revit.CloudWorksharing.UI.CloudWorksharingUiApplication failed to start: ", output.ToString());
        }

        [Fact]
        public void TheReloadBarShowsTheMergeFromWhereTheReloadHadGot()
        {
            using (var session = TestHost.Start(new StringWriter()))
            {
                var document = session.Open(TestHost.Model()).Document;
                var application = document.Application;
                var reported = new List<double>();
                // The handler subscribes itself to the application's events, so the instance need
                // not be kept; each fraction it reports is appended to reported.
                new RLOpenMergeProgressHandler(application, reported.Add);

                // A model that is not in the cloud is not followed.
                application.RaiseDocumentSynchronizingWithCentral(document);
                application.RaiseWorksharedOperationProgressChanged(new DocumentReloadLatestProgressChangedEventArgs("local", RevitAPIEventStatus.Succeeded, false));
                application.RaiseProgressChanged(new ProgressChangedEventArgs(ProgressStage.Started, "Reload", 0, 100, 0));
                application.RaiseProgressChanged(new ProgressChangedEventArgs(ProgressStage.PositionChanged, "Reload", 0, 100, 80));
                Assert.Empty(reported);
                application.RaiseDocumentSynchronizedWithCentral(document);

                // Giving the document a cloud central path makes the next synchronization
                // followed.
                document.CentralModelPath = new CloudPath("US", Guid.NewGuid(), "Project", Guid.NewGuid(), "Model");
                application.RaiseDocumentSynchronizingWithCentral(document);
                application.RaiseWorksharedOperationProgressChanged(new DocumentReloadLatestProgressChangedEventArgs("cloud", RevitAPIEventStatus.Succeeded, false));
                application.RaiseProgressChanged(new ProgressChangedEventArgs(ProgressStage.Started, "Reload", 0, 100, 0));
                // The reload's own step takes half of what is left: 40 of 100 is 20%, before the merge: hidden.
                application.RaiseProgressChanged(new ProgressChangedEventArgs(ProgressStage.PositionChanged, "Reload", 0, 100, 40));
                Assert.Empty(reported);
                // With its last argument true, the reload event starts the merge: the reload's
                // position at that moment (20%) becomes the bar's zero.
                application.RaiseWorksharedOperationProgressChanged(new DocumentReloadLatestProgressChangedEventArgs("cloud", RevitAPIEventStatus.Succeeded, true));
                // 80 of 100 is 40%: the merge bar shows (40 - 20) of the 80 left.
                application.RaiseProgressChanged(new ProgressChangedEventArgs(ProgressStage.PositionChanged, "Reload", 0, 100, 80));
                Assert.Equal(new[] { 0.25 }, reported);

                // Another step of the synchronization ends the reload: its step is closed at its end (50%, 30 of the 80 left),
                // and later progress no longer reaches the bar.
                application.RaiseWorksharedOperationProgressChanged(new DocumentSaveToCentralProgressChangedEventArgs("cloud", RevitAPIEventStatus.Succeeded));
                application.RaiseProgressChanged(new ProgressChangedEventArgs(ProgressStage.PositionChanged, "Reload", 0, 100, 100));
                // 0.375 is 30 of the 80 left: the reload's step closed at its end, 50%, less the
                // 20% already done, over 80.
                Assert.Equal(new[] { 0.25, 0.375 }, reported);
                application.RaiseDocumentSynchronizedWithCentral(document);
            }
        }

        [Fact]
        public void TheReloadBarFollowsTheNextSynchronizationToo()
        {
            using (var session = TestHost.Start(new StringWriter()))
            {
                var document = session.Open(TestHost.Model()).Document;
                var application = document.Application;
                var reported = new List<double>();
                new RLOpenMergeProgressHandler(application, reported.Add);
                document.CentralModelPath = new CloudPath("US", Guid.NewGuid(), "Project", Guid.NewGuid(), "Model");
                // Each round starts the merge at 0%, so 80 of 100 is 40% of the reload and 40 of
                // the 100 left.
                for (var sync = 0; sync < 2; sync++)
                {
                    application.RaiseDocumentSynchronizingWithCentral(document);
                    application.RaiseWorksharedOperationProgressChanged(new DocumentReloadLatestProgressChangedEventArgs("cloud", RevitAPIEventStatus.Succeeded, true));
                    application.RaiseProgressChanged(new ProgressChangedEventArgs(ProgressStage.Started, "Reload", 0, 100, 0));
                    application.RaiseProgressChanged(new ProgressChangedEventArgs(ProgressStage.PositionChanged, "Reload", 0, 100, 80));
                    // The synchronization ends while the merge is followed.
                    application.RaiseDocumentSynchronizedWithCentral(document);
                }
                // The same 0.4 both times shows the state kept across a synchronization is reset
                // when it ends.
                Assert.Equal(new[] { 0.4, 0.4 }, reported);
            }
        }

        [Fact]
        public void AStepWithNoPositionsLeavesTheReloadBarGoing()
        {
            using (var session = TestHost.Start(new StringWriter()))
            {
                var document = session.Open(TestHost.Model()).Document;
                var application = document.Application;
                var reported = new List<double>();
                new RLOpenMergeProgressHandler(application, reported.Add);
                document.CentralModelPath = new CloudPath("US", Guid.NewGuid(), "Project", Guid.NewGuid(), "Model");
                application.RaiseDocumentSynchronizingWithCentral(document);
                application.RaiseWorksharedOperationProgressChanged(new DocumentReloadLatestProgressChangedEventArgs("cloud", RevitAPIEventStatus.Succeeded, true));
                application.RaiseProgressChanged(new ProgressChangedEventArgs(ProgressStage.Started, "Reload", 0, 100, 0));
                // A nested step whose minimum, maximum and position are all 5 has no span; it
                // starts and finishes without moving the reload's own progress.
                application.RaiseProgressChanged(new ProgressChangedEventArgs(ProgressStage.Started, "Step", 5, 5, 5));
                application.RaiseProgressChanged(new ProgressChangedEventArgs(ProgressStage.Finished, "Step", 5, 5, 5));
                // The merge's range spreads what it has left (50%) over its last 20 positions.
                application.RaiseProgressChanged(new ProgressChangedEventArgs(ProgressStage.PositionChanged, "Reload", 0, 100, 80));
                application.RaiseProgressChanged(new ProgressChangedEventArgs(ProgressStage.PositionChanged, "Reload", 0, 100, 90));
                // A single value, 0.25, is reported, so the empty step did not stop the reload
                // from reaching the bar.
                Assert.Equal(new[] { 0.25 }, reported);
                application.RaiseDocumentSynchronizedWithCentral(document);
            }
        }

        [Fact]
        public void AfterSignInTheActivityIndicatorShowsWhoSynchronizesTheActiveCloudModel()
        {
            // A fresh origin host per run; the configuration's pubnub origin and the teammate's
            // client both use it, so they meet on the same network.
            var origin = "pubnub." + Guid.NewGuid().ToString("N");
            var config = CloudConfigurationTests.Config();
            // The region's gateway endpoint points at the local management server, which answers
            // with the notification settings below.
            config["rcm"]["regions"][0]["endpoints"]["gateway"] = new JObject { ["scheme"] = Gateway.Scheme, ["host"] = Gateway.Host, ["port"] = Gateway.Port };
            config["pubnub"]["origin"]["host"] = origin;
            // The subscribe key here matches the teammate's, so the add-in and the teammate share
            // the model's channel.
            var gateway = JObject.Parse("{'notification':{'subscribeKey':'sub-key','cipherKey':'cipher','heartbeatInterval':30,'presenceTimeout':60}}");
            WithPart((session, output) =>
            {
                Guid project = Guid.NewGuid(), model = Guid.NewGuid();
                var document = session.Open(CloudModel("Tower", project, model)).Document;
                // A teammate synchronizes the model.
                var teammate = new Pubnub(new PNConfiguration(new UserId("user-2|Bob")) { Origin = origin, SubscribeKey = "sub-key" });
                // The channel is "{project}.{model}", built from the opened cloud model's GUIDs,
                // so presence on it is presence on that model.
                teammate.Subscribe<string>().Channels(new[] { $"{project}.{model}" }).WithPresence().Execute();
                // Presence state swc set to True marks the teammate as synchronizing.
                teammate.SetPresenceState().Channels(new[] { $"{project}.{model}" }).State(new Dictionary<string, object> { { "swc", "True" } }).Execute(new PNSetStateResultExt((r, s) => { }));

                // Signed out, idling asks the notification service for nothing.
                session.Idle();
                Thread.Sleep(200);
                session.Idle();
                Assert.DoesNotContain("ExternalEventFinishInitNotification", output.ToString());
                // Nor before another part has fetched the cloud configuration, as the host's cloud parts do when first asked.
                session.Run(CloudConfigurationTests.Provider + "GetRevitConfigurationAsync");

                // SSO values are set before SignIn so the login observer sees a valid user when it
                // is told.
                ManageSSO.UserId = "user-1";
                ManageSSO.UserName = "Ann";
                ManageSSO.AccessToken = "token-1";
                AdWebServicesBase.GetInstance().SignIn(true);
                // Signing in queues the finishing external event, which runs only when the session
                // idles.
                IdleUntil(session, () => output.ToString().Contains("idle: ran external event ExternalEventFinishInitNotification"));
                IdleUntil(session, () => session.UIApplication.WorksharingActivity.SyncingUsernames?.SequenceEqual(new[] { "Bob" }) == true);
                // While a teammate synchronizes the active model, switching models is not offered.
                Assert.False(session.UIApplication.WorksharingActivity.CanSwitchModel);

                // Setting swc to False clears the teammate from the list.
                teammate.SetPresenceState().Channels(new[] { $"{project}.{model}" }).State(new Dictionary<string, object> { { "swc", "False" } }).Execute(new PNSetStateResultExt((r, s) => { }));
                IdleUntil(session, () => session.UIApplication.WorksharingActivity.SyncingUsernames.Count == 0);

                // The service tells the channel has expired: the model's observer is dropped until the model's view is activated again.
                PubnubNetwork.Publish(origin, "sub-key", $"{project}.{model}", "{\"Message\":[],\"ChannelStatus\":[\"expired\"]}");
                IdleUntil(session, () => output.ToString().Contains($"Channel for urn:{model} becomes unavailable."));
                // Activating the model's view again makes a new observer for its channel.
                session.UIApplication.RaiseViewActivated(null, document.AllElements.OfType<View>().Single());
                teammate.SetPresenceState().Channels(new[] { $"{project}.{model}" }).State(new Dictionary<string, object> { { "swc", "True" } }).Execute(new PNSetStateResultExt((r, s) => { }));
                // One name again shows the new observer follows the channel.
                IdleUntil(session, () => session.UIApplication.WorksharingActivity.SyncingUsernames.Count == 1);
            }, config, gateway);
        }

        [Fact]
        public void TheLinkErrorsServerServesWhileACloudModelsViewIsActive()
        {
            // Tower belongs to project and Annex to other, so the link below crosses projects.
            Guid project = Guid.NewGuid(), other = Guid.NewGuid(), tower = Guid.NewGuid(), annex = Guid.NewGuid();
            var models = new Uri("http://localhost:48118/");
            var config = CloudConfigurationTests.Config();
            // The mgmt endpoint goes to the management server and the model endpoint to the model
            // server started below.
            config["rcm"]["regions"][0]["endpoints"]["mgmt"] = new JObject { ["scheme"] = Gateway.Scheme, ["host"] = Gateway.Host, ["port"] = Gateway.Port };
            config["rcm"]["regions"][0]["endpoints"]["model"] = new JObject { ["scheme"] = models.Scheme, ["host"] = models.Host, ["port"] = models.Port };
            // The management server lists both projects.
            var management = JObject.FromObject(new { projects = new[] { new { id = project, name = "Tower", version = 24 }, new { id = other, name = "Depot", version = 24 } } });
            // The model server knows both models, each in its own project.
            using (var modelServer = new CloudModelService.ModelServer(JObject.FromObject(new { models = new[] {
                new { projectGuid = project, modelGuid = tower, name = "Tower", version = 5, lastTimeModified = "2026-01-02T03:04:05", lastUserEdited = "ana" },
                new { projectGuid = other, modelGuid = annex, name = "Annex", version = 3, lastTimeModified = "2026-01-02T03:04:05", lastUserEdited = "ben" } } }), models))
            {
                modelServer.Start();
                WithPart((session, output) =>
                {
                    var service = ExternalServiceRegistry.GetService(BuiltInExternalServices.ExternalResourceUIService);
                    var model = CloudModel("Tower", project, tower);
                    ((JArray)model["elements"]).Add(JObject.FromObject(new
                    {
                        id = 10, @class = "RevitLinkType", name = "Annex",
                        parameters = new { LinkServerId = "D2C3617D-7A16-45BC-B395-44897852F485", LinkReference = $"LinkedModelRegion=US;LinkedModelProjectId={other};LinkedModelModelId={annex}", LinkLoaded = 1 },
                    }));
                    var cloud = session.Open(model).Document;
                    // Activating a cloud model's view is what registers the UI server checked
                    // next.
                    session.UIApplication.RaiseViewActivated(null, cloud.AllElements.OfType<View>().Single());
                    var server = (IExternalResourceUIServer)service.GetServer(new Guid("8B62DA07-5508-41AC-8A06-FF5CE9836F56"));
                    // It shows the errors of the document management part's link server: a link into another project is refused.
                    Assert.Equal(session.Application.GetExtendedApiService<Autodesk.Revit.CloudWorksharing.DocumentManagement.ICloudWorksharingDocumentManagementService>().A360ResourceServerId,
                        server.GetDBServerId());
                    // Sign-in is set directly through LoggedIn, without SignIn, so no sign-in
                    // notification runs.
                    ManageSSO.UserId = "user-1";
                    ManageSSO.AccessToken = "token-1";
                    AdWebServicesBase.GetInstance().LoggedIn = true;
                    // Task dialogs are printed to the console, so it is captured around the
                    // command and restored even if the assert fails.
                    var console = Console.Out;
                    var shown = new StringWriter();
                    Console.SetOut(shown);
                    try
                    {
                        // The reload reports each link with its result.
                        Assert.Equal("Annex: Failure", session.Run("RELOAD_LINKS"));
                    }
                    finally
                    {
                        Console.SetOut(console);
                    }
                    // The captured dialog carries the invalid-link title from the add-in's
                    // resources.
                    Assert.Contains("[TaskDialog] " + Autodesk.Revit.CloudWorksharing.UI.Properties.Resources.InvalidLinkTitle + ": ", shown.ToString());

                    var local = session.Open(TestHost.Model(new JObject { ["class"] = "View", ["name"] = "Level 1" })).Document;
                    // Activating a local model's view unregisters the server, leaving the service
                    // with no server ids.
                    session.UIApplication.RaiseViewActivated(null, local.AllElements.OfType<View>().Single());
                    Assert.Empty(service.GetRegisteredServerIds());
                }, config, management);
            }
        }

        [Fact]
        public void TheDataOperationsServiceActivatesTheOpenCloudModelAndOpensAnotherUpToItsProgressWindow()
        {
            WithPart((session, output) =>
            {
                Guid project = Guid.NewGuid(), model = Guid.NewGuid();
                session.Open(CloudModel("Tower", project, model));
                var opened = new List<ModelPath>();
                // The opener is replaced so a cloud open only records its path instead of opening.
                session.UIApplication.CloudModelOpener = (path, options) => opened.Add(path);
                var service = session.Application.GetExtendedApiService<ICloudWorksharingDataOperationsUiService>();

                // The model open in the session (same region, project and model) is only activated.
                service.OpenModel("US", project, model, "singleuser", "Tower", new OpenOptions());
                Assert.Equal(model, opened.Single().GetModelGUID());

                // Another model opens in an open-model scope: under Mono its progress window (WPF) can't load, before the single-user check.
                ModelUtils.SingleUserSessions[model] = "someone else";
                Assert.ThrowsAny<Exception>(() => service.OpenModel("EMEA", project, model, "singleuser", "Tower", new OpenOptions()));
                // The failing open recorded nothing; only the first activation remains.
                Assert.Single(opened);
                ModelUtils.SingleUserSessions.Remove(model);
            });
        }

        [Fact]
        public void APastVersionIsNotCopiedOverAModelOpenInTheSession()
        {
            WithPart((session, output) =>
            {
                // A unique temporary path; the opened cloud model is given this path so a chosen
                // file can coincide with it.
                var path = Path.Combine(Path.GetTempPath(), "Tower-" + Guid.NewGuid().ToString("N") + ".rvt");
                var model = CloudModel("Tower", Guid.NewGuid(), Guid.NewGuid());
                model["path"] = path;
                session.Open(model);
                var service = session.Application.GetExtendedApiService<ICloudWorksharingDataOperationsUiService>();
                var console = Console.Out;
                var shown = new StringWriter();
                Console.SetOut(shown);
                try
                {
                    // Choosing the open model's own file makes the service show a task dialog
                    // instead of copying.
                    FileDialog.ChosenFile = path;
                    service.OpenModelAtVerison("US", Guid.NewGuid(), Guid.NewGuid(), "workshared", 2, "Tower.rvt", "2026-03-05 14:30", 2, new OpenOptions());
                }
                finally
                {
                    Console.SetOut(console);
                }
                Assert.Contains("[TaskDialog] ", shown.ToString());
                // No file exists at the open model's path afterwards, so nothing was copied over
                // it.
                Assert.False(File.Exists(path));

                // Another file: the copy is made in an open-model scope, whose progress window (WPF) Mono can't load.
                FileDialog.ChosenFile = path + ".rvt";
                Assert.ThrowsAny<Exception>(() => service.OpenModelAtVerison("US", Guid.NewGuid(), Guid.NewGuid(), "workshared", 2, "Tower.rvt", "2026-03-05 14:30", 2, new OpenOptions()));
                // The failing open leaves no copied file behind.
                Assert.False(File.Exists(path + ".rvt"));
            });
        }

        [Fact]
        public void TheViewSetCommandIsOffInFamiliesAndUnderMonoStopsAtItsSelectorDialog()
        {
            WithPart((session, output) =>
            {
                // A family document disables the view-set command.
                session.Open(new JObject { ["title"] = "Chair", ["familyDocument"] = true, ["elements"] = new JArray() });
                Assert.Equal("disabled", session.Run("ID_VIEWS_FOR_A360"));

                // The command's handler makes the selector dialog (WPF): under Mono none of it runs, and no transaction group stays open.
                var document = session.Open(TestHost.Model(new JObject { ["class"] = "View", ["name"] = "Level 1" })).Document;
                Assert.StartsWith("failed: ", session.Run("ID_VIEWS_FOR_A360"));
                // The document is not modifiable after the failure, so no transaction or group was
                // left open.
                Assert.False(document.IsModifiable);
            });
        }

        [Fact]
        public void TheSelectorsNewSetDropsMissingViewsAndTakesTheDefaultNameWhenGivenNone()
        {
            using (var session = TestHost.Start(new StringWriter()))
            {
                var view = session.Open(TestHost.Model(new JObject { ["class"] = "View", ["name"] = "Level 1" })).Document.AllElements.OfType<View>().Single();
                // The null entry in the view list is dropped, and a null id list gives an empty
                // set of included ids.
                var upgraded = Autodesk.Revit.CloudWorksharing.UI.ExportViewSelector.ExportViewSelectorDlgInitialData.CreateWithNewSet(null, new List<View> { null, view }, "Upgraded");
                Assert.Equal(new[] { view }, upgraded.NewSetViews);
                Assert.Empty(upgraded.IncludedViewSheetSetIds);
                Assert.Equal("Upgraded", upgraded.DefaultViewSetName);
                // An empty name falls back to the resource's default set name.
                Assert.Equal(Autodesk.Revit.CloudWorksharing.UI.Properties.Resources.STR_DefaultSetName,
                    Autodesk.Revit.CloudWorksharing.UI.ExportViewSelector.ExportViewSelectorDlgInitialData.CreateWithNewSet(new ElementId[0], null, "").DefaultViewSetName);
            }
        }

        [Fact]
        public void UnderItsDebugModeTheSyncQueueCommandServesWorksharedCloudModelsOnly()
        {
            // Debug modes are a static list; the mode is removed in finally so later tests run
            // without it.
            Application.DebugModes.Add("EnableSyncQueue");
            try
            {
                WithPart((session, output) =>
                {
                    // Its window wrapper holds the window (WPF): under Mono the queue's handler and observer are not made.
                    // Its window wrapper holds the window (WPF): under Mono ApplicationInitialized makes no queue handler or observer, so a cloud
                    // model's opening hands the model's eventing no observer, and the command stops at the window.
                    Assert.Contains("application initialized: a handler failed: ", output.ToString());
                    // The open throws an AggregateException whose inner exception is a
                    // NullReferenceException.
                    Assert.IsType<NullReferenceException>(Assert.Throws<AggregateException>(() => session.Open(CloudModel("Tower", Guid.NewGuid(), Guid.NewGuid()))).InnerException);
                    Assert.StartsWith("failed: ", session.Run("ID_CLOUD_WORKSHARING_SYNC_QUEUE"));
                    // A local model makes the command unavailable.
                    session.Open(TestHost.Model());
                    Assert.Equal("disabled", session.Run("ID_CLOUD_WORKSHARING_SYNC_QUEUE"));
                });
            }
            finally
            {
                Application.DebugModes.Remove("EnableSyncQueue");
            }
        }
    }
}
