/*
 * Drives the project browser add-in's event side through a host session. A document observer
 * relays view activation, model changes, browser status changes, pane focus and save-as to the
 * event dispatcher as messages, and a recording observer captures the parameters they carry.
 * Project builds a model with two views and a sheet. WithObserver registers the pane if asked,
 * sets the add-in's static UI application, and adds the observer and the recorder, then runs the
 * test body. It removes the recorder, unregisters the observer and resets the tab flag in a
 * finally block, so the singleton dispatcher and the static flag carry nothing into the next test.
 * The last test checks the analytics waypoints written to the host's output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.DockablePanes;
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using Host;
using Newtonsoft.Json.Linq;
using ProjectBrowser;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The web project browser (part 012). Mono has no WPF: OnStartup builds the pane's page first, so Mono can't compile
    /// it and the host reports the start failed; the page's host object (DataTransmitter) holds the browser control, so it
    /// can't load either. The document observer and the analytics, which the start would register, run here as the
    /// start hands them the host (the pane is registered under the browser's id, UIApp is the host's UI).
    /// </summary>
    public class ProjectBrowserTests
    {
        /// <summary>
        /// The manifest name under which TestHost loads the add-in.
        /// </summary>
        private const string Manifest = "ProjectBrowser";

        /// <summary>
        /// Keeps each dispatched message's parameter array in order of arrival; the dispatcher
        /// tells observers apart by Id.
        /// </summary>
        private class Recorder : IEventObserver
        {
            public Guid Id { get; } = Guid.NewGuid();
            public List<object[]> Events { get; } = new List<object[]>();
            public void HandleEvent(params object[] parameters) => Events.Add(parameters);
        }

        /// <summary>
        /// A pane provider with nothing to set up, so that a pane can be registered under the
        /// browser's id.
        /// </summary>
        private class Pane : IDockablePaneProvider
        {
            public void SetupDockablePane(DockablePaneProviderData data) { }
        }

        /// <summary>
        /// Ids 1 and 2 are views that the tree groups under FloorPlan; id 3 is a sheet whose
        /// number, A101, starts its title in the tree.
        /// </summary>
        private static JObject Project() => TestHost.Model(
            JObject.FromObject(new { id = 1, @class = "View", category = "OST_Views", name = "Level 1" }),
            JObject.FromObject(new { id = 2, @class = "View", category = "OST_Views", name = "Level 2" }),
            JObject.FromObject(new { id = 3, @class = "ViewSheet", category = "OST_Sheets", name = "Plan", parameters = new { SheetNumber = "A101" } }));

        /// <summary>Runs the body with the document observer registered as the start registers it, and a recorder on the dispatcher.</summary>
        private static void WithObserver(HostSession session, bool paneRegistered, Action<Recorder> body)
        {
            // Without the registered pane the observer pushes nothing, as the last test checks.
            if (paneRegistered)
            {
                session.UIApplication.RegisterDockablePane(BuiltInDockablePanes.ViewBrowser, "Project Browser", new Pane());
            }
            // Set through reflection, as the add-in's start sets it, before the observer registers
            // its handlers.
            typeof(ProjectBrowser.Application).GetProperty("UIApp").SetValue(null, session.UIControlledApplication);
            // The observer sends through the same singleton dispatcher that the recorder listens
            // on.
            var observer = new DocumentEventObserver(EventDispatcher.Instance);
            observer.RegisterEventHandlers(session.UIControlledApplication);
            var recorder = new Recorder();
            EventDispatcher.Instance.AddObserver(recorder);
            // An observer is known by its id: adding it again changes nothing.
            EventDispatcher.Instance.AddObserver(recorder);
            try
            {
                body(recorder);
            }
            finally
            {
                // Done in finally so that a failed assertion leaves no recorder on the shared
                // dispatcher and no handlers on the host; the static TabsEnabled is also set back
                // to off.
                EventDispatcher.Instance.RemoveObserver(recorder);
                observer.UnRegisterEventHandlers(session.UIControlledApplication);
                ProjectBrowserDataProvider.TabsEnabled = false;
            }
        }

        [Fact]
        public void StartRunsUpToThePanesPage()
        {
            var output = new StringWriter();
            using (TestHost.Start(output, Manifest))
            {
            }
            // The start fails, and the host's output names the presentation assembly it couldn't
            // load.
            Assert.Contains("add-in ProjectBrowser: ProjectBrowser.Application failed to start", output.ToString());
            Assert.Contains("PresentationFramework", output.ToString());
            // The pane's page is in the add-in's resource folder.
            Assert.True(File.Exists(Path.Combine(HostSession.AddInsFolder, "resource", "index.html")));
        }

        [Fact]
        public void ActivatingAnotherDocumentsViewPushesItsTree()
        {
            using (var session = TestHost.Start(new StringWriter(), Manifest))
            {
                var document = session.Open(Project()).Document;
                WithObserver(session, true, recorder =>
                {
                    // View 2 (Level 2) is made the active view before the event, so the status
                    // marks it active.
                    var view = (View)document.GetElement(new ElementId(2L));
                    session.ActiveUIDocument.ActiveView = view;
                    // A null previous view is treated as coming from another document, which
                    // pushes the whole tree.
                    session.UIApplication.RaiseViewActivated(null, view);
                    // The single message holds a name, the tree JSON, the status JSON, a flag and
                    // the tab data.
                    var pushed = Assert.Single(recorder.Events);
                    Assert.Equal("ProjectBrowserChanged", pushed[0]);
                    var tree = JArray.Parse((string)pushed[1]);
                    // The root is left out; each item names its parent's index.
                    Assert.Equal(new[] { "Views", "FloorPlan", "Level 1", "Level 2", "Sheets", "A101 - Plan" }, tree.Select(i => (string)i["title"]));
                    // The data of Level 2 at tree[3] equals the id of FloorPlan at tree[1].
                    Assert.Equal((int)tree[1]["id"], (int)tree[3]["data"]);
                    var status = JObject.Parse((string)pushed[2]);
                    // ActiveItems holds the id of the active view's item, here Level 2.
                    Assert.Equal(new[] { (int)tree[3]["id"] }, status["ActiveItems"].Select(i => (int)i));
                    Assert.True((bool)status["ShouldScroll"]);
                    // The flag is true for this activation push and false for the model change in
                    // the next test.
                    Assert.True((bool)pushed[3]);
                    // Tabs are off: no tab data.
                    Assert.Equal(string.Empty, pushed[4]);

                    // Another view of the same document: the document's own changes push the tree.
                    session.UIApplication.RaiseViewActivated(view, (View)document.GetElement(new ElementId(1L)));
                    // Still one event: switching views within the document adds no push.
                    Assert.Single(recorder.Events);
                });
            }
        }

        [Fact]
        public void AChangedModelPushesTheTreeAndAChangedStatusOnlyTheStatusAndTabs()
        {
            using (var session = TestHost.Start(new StringWriter(), Manifest))
            {
                var document = session.Open(Project()).Document;
                WithObserver(session, true, recorder =>
                {
                    // Tabs are on for this body only; WithObserver turns them off again
                    // afterwards.
                    ProjectBrowserDataProvider.TabsEnabled = true;
                    // Committing the rename raises the document change that the observer answers
                    // with a tree push.
                    using (var transaction = new Transaction(document, "Rename"))
                    {
                        transaction.Start();
                        document.GetElement(new ElementId(1L)).Name = "Ground Floor";
                        transaction.Commit();
                    }
                    var pushed = Assert.Single(recorder.Events);
                    Assert.Equal("ProjectBrowserChanged", pushed[0]);
                    Assert.Contains(JArray.Parse((string)pushed[1]), i => (string)i["title"] == "Ground Floor");
                    Assert.False((bool)pushed[3]);
                    var tabs = JObject.Parse((string)pushed[4]);
                    // Visible tab types 0 and 1 are both at first visible index 0 before any
                    // scroll is set.
                    Assert.Equal(new[] { 0, 1 }, tabs["visibleTabTypes"].Select(t => (int)t));
                    Assert.Equal(new[] { 0, 0 }, tabs["firstVisIndexes"].Select(t => (int)t));

                    // The Sheets tab is scrolled to 5 and made active; the raised event then
                    // brings a status message, not a tree.
                    ProjectBrowserTabInfo.GetProjectBrowserTabInfo(document).SetFirstVisibleItemIndex(document, 5, ProjectBrowserTabType.Sheets);
                    ProjectBrowserTabInfo.GetProjectBrowserTabInfo(document).ActiveTabType = ProjectBrowserTabType.Sheets;
                    session.Application.RaiseProjectBrowserDataChanged(document, true, true);
                    // The status push is the second event, after the tree push from the rename.
                    var status = recorder.Events[1];
                    Assert.Equal(new object[] { "StatusChanged" }, status.Take(1));
                    // status[1] carries the first visible index, 5; status[2] carries the tab
                    // info, in which Sheets is type 1.
                    Assert.Equal(5, (int)JObject.Parse((string)status[1])["FirstVisibleIndex"]);
                    Assert.Equal(1, (int)JObject.Parse((string)status[2])["activeTabType"]);
                });
            }
        }

        [Fact]
        public void FocusAndSaveAsAreToldAndNothingIsPushedWithoutTheAddinsPane()
        {
            using (var session = TestHost.Start(new StringWriter(), Manifest))
            {
                var document = session.Open(Project()).Document;
                // With no pane registered, activation, focus and save-as all go unrecorded.
                WithObserver(session, false, recorder =>
                {
                    session.UIApplication.RaiseViewActivated(null, (View)document.GetElement(new ElementId(1L)));
                    session.UIApplication.RaiseDockableFrameFocusChanged(BuiltInDockablePanes.ViewBrowser, true);
                    session.Application.RaiseDocumentSavedAs(document);
                    Assert.Empty(recorder.Events);
                });
                // With the pane registered, focus and save-as are forwarded in that order, and the
                // focus message carries its flag.
                WithObserver(session, true, recorder =>
                {
                    session.UIApplication.RaiseDockableFrameFocusChanged(BuiltInDockablePanes.ViewBrowser, true);
                    session.Application.RaiseDocumentSavedAs(document);
                    Assert.Equal(new object[] { "FocusChanged", true }, recorder.Events[0]);
                    Assert.Equal(new object[] { "DocSavedAs" }, recorder.Events[1]);
                });
            }
        }

        [Fact]
        public void SearchesAndTheBrowsersStartAreSentAsWaypoints()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, Manifest))
            {
                // The analytics need the application before they can write waypoints to the host's
                // output.
                ProjectBrowserAdpAnalytics.Instance.SetApplication(session.UIControlledApplication);
                ProjectBrowserAdpAnalytics.Instance.CollectSearchData("Level");
                // A successful start records True; a failed one records the exception message
                // ahead of False.
                ProjectBrowserAdpAnalytics.Instance.collectBrowserInitializationResult(new IsBrowerInitializedChangedEventArgs(true));
                ProjectBrowserAdpAnalytics.Instance.collectBrowserInitializationResult(new BrowserInitializationFailedArgs(new InvalidOperationException("no engine")));
            }
            // Only the lines that start with AdpData are kept, in the order they were collected.
            var lines = output.ToString().Split('\n').Where(l => l.StartsWith("AdpData")).ToList();
            // Three calls give three waypoints: search, success and failure.
            Assert.Equal(3, lines.Count);
            Assert.All(lines, l => Assert.Contains("scope=Component;type=Waypoint;waypoint Rvt.ProjectBrowser", l));
            Assert.Contains(";Rvt.Attr.SearchKeyword=Level", lines[0]);
            Assert.Contains(";Rvt.Attr.BrowserInitialized=True", lines[1]);
            Assert.Contains(";Rvt.Attr.BrowserInitializationError=no engine;Rvt.Attr.BrowserInitialized=False", lines[2]);
        }
    }
}
