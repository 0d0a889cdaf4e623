// Stand-in for the host's API: the running host's user interface, with its active document and its command bindings.
using System.Collections.Generic;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.UI
{
    public class UIApplication
    {
        internal readonly Dictionary<RevitCommandId, AddInCommandBinding> Bindings = new Dictionary<RevitCommandId, AddInCommandBinding>();

        public UIApplication(Application application)
        {
            Application = application;
            Running = Running?.Application == application ? Running : this;
            // A new host's project browser shows its own pane until an add-in registers one in its place.
            ProjectBrowserDataProvider.ActiveUIDocumentProvider = () => ActiveUIDocument;
            ProjectBrowserDataProvider.AddinPaneRegistered = false;
            ProjectBrowserDataProvider.PaneShown = false;
        }

        /// <summary>Stand-in plumbing: the user interface of the running host, the first made over its application.</summary>
        internal static UIApplication Running { get; private set; }

        internal readonly Dictionary<System.Guid, DockablePaneProviderData> Panes = new Dictionary<System.Guid, DockablePaneProviderData>();

        public event System.EventHandler<Autodesk.Revit.UI.Events.ThemeChangedEventArgs> ThemeChanged;
        public event System.EventHandler<Autodesk.Revit.UI.Events.ViewActivatedEventArgs> ViewActivated;
        public event System.EventHandler<Autodesk.Revit.UI.Events.DockableFrameVisibilityChangedEventArgs> DockableFrameVisibilityChanged;
        public event System.EventHandler<Autodesk.Revit.UI.Events.DockableFrameFocusChangedEventArgs> DockableFrameFocusChanged;
        public event System.EventHandler<Autodesk.Revit.UI.Events.ApplicationClosingEventArgs> ApplicationClosing;
        public event System.EventHandler<Autodesk.Revit.UI.Events.TransferringProjectStandardsEventArgs> TransferringProjectStandards;
        public event System.EventHandler<Autodesk.Revit.UI.Events.TransferredProjectStandardsEventArgs> TransferredProjectStandards;

        /// <summary>Stand-in plumbing: the Transfer Project Standards dialog from a source document into a target; the add-ins offer their items and
        /// the dialog answers with its default, every item checked; returns the items transferred.</summary>
        public System.Collections.Generic.IDictionary<System.Guid, string> TransferProjectStandards(Autodesk.Revit.DB.Document source, Autodesk.Revit.DB.Document target)
        {
            var offering = new Autodesk.Revit.UI.Events.TransferringProjectStandardsEventArgs(source, target);
            TransferringProjectStandards?.Invoke(this, offering);
            var chosen = new System.Collections.Generic.Dictionary<System.Guid, string>(offering.GetExternalItems());
            TransferredProjectStandards?.Invoke(this, new Autodesk.Revit.UI.Events.TransferredProjectStandardsEventArgs(source, target, chosen));
            return chosen;
        }

        /// <summary>Stand-in plumbing: the host raises it as it closes, before its add-ins shut down; each handler runs on its own, and what a failing one threw is returned (the host goes on).</summary>
        public IList<System.Exception> RaiseApplicationClosing()
        {
            var failures = new List<System.Exception>();
            foreach (System.EventHandler<Autodesk.Revit.UI.Events.ApplicationClosingEventArgs> handler in ApplicationClosing?.GetInvocationList() ?? new System.Delegate[0])
            {
                try
                {
                    handler(this, new Autodesk.Revit.UI.Events.ApplicationClosingEventArgs());
                }
                catch (System.Exception e)
                {
                    failures.Add(e);
                }
            }
            return failures;
        }

        /// <summary>Stand-in plumbing: whether the host runs as a viewer, where models can't be changed.</summary>
        public bool IsViewerModeActive { get; set; }

        /// <summary>Registers an add-in's pane; the host asks its provider how to set it up at once. The project browser's id puts it in that pane's place.</summary>
        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider)
        {
            if (Panes.ContainsKey(id.Guid))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException($"A pane is already registered under {id.Guid}.");
            }
            var data = new DockablePaneProviderData();
            provider.SetupDockablePane(data);
            Panes[id.Guid] = data;
            if (data.VisibleByDefault)
            {
                ShownPanes.Add(id.Guid);
            }
            if (id.Guid == Autodesk.Revit.UI.DockablePanes.BuiltInDockablePanes.ViewBrowser.Guid)
            {
                ProjectBrowserDataProvider.AddinPaneRegistered = true;
                ProjectBrowserDataProvider.PaneShown = data.VisibleByDefault;
            }
        }

        /// <summary>Stand-in plumbing: how a registered pane was set up; null if none is registered under the id.</summary>
        public DockablePaneProviderData GetDockablePaneData(DockablePaneId id) => Panes.TryGetValue(id.Guid, out var data) ? data : null;

        public event System.EventHandler<Autodesk.Revit.UI.Events.UserInterfaceOptionsChangedEventArgs> UserInterfaceOptionsChanged;
        public event System.EventHandler<Autodesk.Revit.UI.Events.RecentPinStatusChangedEventArgs> RecentPinStatusChanged;
        public event System.EventHandler<Autodesk.Revit.UI.Events.ProjectVisibilityOptionsChangedEventArgs> ProjectVisibilityOptionsChanged;

        /// <summary>Stand-in plumbing: the user changed the interface options, pinned or unpinned a recent file, or changed which projects show.</summary>
        public void RaiseUserInterfaceOptionsChanged() => UserInterfaceOptionsChanged?.Invoke(this, new Autodesk.Revit.UI.Events.UserInterfaceOptionsChangedEventArgs());
        public void RaiseRecentPinStatusChanged() => RecentPinStatusChanged?.Invoke(this, new Autodesk.Revit.UI.Events.RecentPinStatusChangedEventArgs());
        public void RaiseProjectVisibilityOptionsChanged() => ProjectVisibilityOptionsChanged?.Invoke(this, new Autodesk.Revit.UI.Events.ProjectVisibilityOptionsChangedEventArgs());

        /// <summary>Opens a model of the home page's recent files as the active document.</summary>
        public void OpenRecentFileOnRevitHome(Autodesk.Revit.DB.ModelPath path)
        {
            var userVisiblePath = Autodesk.Revit.DB.ModelPathUtils.ConvertModelPathToUserVisiblePath(path);
            if (!System.IO.File.Exists(userVisiblePath))
            {
                throw new Autodesk.Revit.Exceptions.FileNotFoundException("The model file does not exist: " + userVisiblePath);
            }
            DocumentFileOpener(userVisiblePath);
        }

        /// <summary>Opens a model as the active document: a file through the host's opener; a cloud model only where the host has one.</summary>
        public UIDocument OpenAndActivateDocument(Autodesk.Revit.DB.ModelPath modelPath, Autodesk.Revit.DB.OpenOptions openOptions, bool detachAndPrompt)
        {
            if (modelPath.CloudPath)
            {
                CloudModelOpener(modelPath, openOptions);
            }
            else
            {
                DocumentFileOpener(modelPath.UserVisiblePath);
            }
            return ActiveUIDocument;
        }

        /// <summary>Stand-in plumbing: opens a cloud model as the active document; the host stand-in has no cloud models of its own.</summary>
        public System.Action<Autodesk.Revit.DB.ModelPath, Autodesk.Revit.DB.OpenOptions> CloudModelOpener { get; set; } =
            (path, options) => throw new Autodesk.Revit.Exceptions.InvalidOperationException("The host can't reach the cloud model " + path.GetModelGUID() + ".");

        /// <summary>Shows whether the active cloud model may be switched, and who is synchronizing it now.</summary>
        public void UpdateWorksharingActivityIndicator(bool canSwitchModel, System.Collections.Generic.IList<string> syncingUsernames = null)
        {
            WorksharingActivity = (canSwitchModel, syncingUsernames ?? new string[0]);
            System.Console.WriteLine($"[Worksharing activity] can switch model: {canSwitchModel}; synchronizing: {string.Join(", ", WorksharingActivity.SyncingUsernames)}");
        }

        /// <summary>Stand-in plumbing: what the worksharing activity indicator shows now.</summary>
        public (bool CanSwitchModel, System.Collections.Generic.IList<string> SyncingUsernames) WorksharingActivity { get; private set; }

        /// <summary>Stand-in plumbing: opens a model file as the active document; the host start sets it to its model format.</summary>
        public System.Action<string> DocumentFileOpener { get; set; } = path => throw new Autodesk.Revit.Exceptions.InvalidOperationException("The host opens no model files.");

        /// <summary>Stand-in plumbing: the user switched the theme.</summary>
        public void RaiseThemeChanged(UITheme theme)
        {
            UIThemeManager.CurrentTheme = theme;
            ThemeChanged?.Invoke(this, new Autodesk.Revit.UI.Events.ThemeChangedEventArgs());
        }

        /// <summary>A registered pane; the host refuses an id no add-in registered.</summary>
        public DockablePane GetDockablePane(DockablePaneId id) => Panes.ContainsKey(id.Guid)
            ? new DockablePane(this, id) : throw new Autodesk.Revit.Exceptions.InvalidOperationException($"No pane is registered under {id.Guid}.");

        /// <summary>Stand-in plumbing: the panes shown now.</summary>
        internal readonly HashSet<System.Guid> ShownPanes = new HashSet<System.Guid>();

        /// <summary>Stand-in plumbing: the user showed or hid a pane.</summary>
        public void ShowDockablePane(DockablePaneId id, bool shown)
        {
            if (shown) ShownPanes.Add(id.Guid); else ShownPanes.Remove(id.Guid);
            if (id.Guid == Autodesk.Revit.UI.DockablePanes.BuiltInDockablePanes.ViewBrowser.Guid)
            {
                ProjectBrowserDataProvider.PaneShown = shown;
            }
            DockableFrameVisibilityChanged?.Invoke(this, new Autodesk.Revit.UI.Events.DockableFrameVisibilityChangedEventArgs(id, shown));
        }

        /// <summary>Stand-in plumbing: a pane gained or lost the keyboard focus.</summary>
        public void RaiseDockableFrameFocusChanged(DockablePaneId id, bool focusGained) =>
            DockableFrameFocusChanged?.Invoke(this, new Autodesk.Revit.UI.Events.DockableFrameFocusChangedEventArgs(id, focusGained));

        /// <summary>Stand-in plumbing: a view became the active one (the previous one null when a document opened).</summary>
        public void RaiseViewActivated(Autodesk.Revit.DB.View previous, Autodesk.Revit.DB.View current) =>
            ViewActivated?.Invoke(this, new Autodesk.Revit.UI.Events.ViewActivatedEventArgs(previous, current));

        public event System.EventHandler<Autodesk.Revit.UI.Events.IdlingEventArgs> Idling;

        /// <summary>Stand-in plumbing: the host is idle between the user's actions; each handler runs on its own, and what a failing one threw is returned (the host goes on).</summary>
        public IList<System.Exception> RaiseIdling()
        {
            var failures = new List<System.Exception>();
            foreach (System.EventHandler<Autodesk.Revit.UI.Events.IdlingEventArgs> handler in Idling?.GetInvocationList() ?? new System.Delegate[0])
            {
                try
                {
                    handler(this, new Autodesk.Revit.UI.Events.IdlingEventArgs());
                }
                catch (System.Exception e)
                {
                    failures.Add(e);
                }
            }
            return failures;
        }

        public event System.EventHandler<Autodesk.Revit.UI.Events.DialogBoxShowingEventArgs> DialogBoxShowing;

        public event System.EventHandler<Autodesk.Revit.UI.Events.SelectionChangedEventArgs> SelectionChanged;

        /// <summary>Stand-in plumbing: the user selected these elements of the active document.</summary>
        public void RaiseSelectionChanged(ICollection<Autodesk.Revit.DB.ElementId> elementIds)
        {
            ActiveUIDocument.Selection.SetElementIds(elementIds);
            SelectionChanged?.Invoke(this, new Autodesk.Revit.UI.Events.SelectionChangedEventArgs(ActiveUIDocument.Document, ActiveUIDocument.Selection.GetReferences()));
        }

        /// <summary>Stand-in plumbing: the add-ins' ribbon panels, in the order they were created.</summary>
        public List<RibbonPanel> RibbonPanels { get; } = new List<RibbonPanel>();

        public RibbonPanel CreateRibbonPanel(string panelName)
        {
            var panel = new RibbonPanel(panelName);
            RibbonPanels.Add(panel);
            return panel;
        }

        public Application Application { get; }
        /// <summary>The active document; a user interface made over the running host's application (an add-in's new UIApplication) shows the host's.</summary>
        public UIDocument ActiveUIDocument
        {
            get => m_activeUIDocument ?? (Running != this && Running?.Application == Application ? Running.ActiveUIDocument : null);
            set => m_activeUIDocument = value;
        }

        private UIDocument m_activeUIDocument;
        public bool IsValidObject => true;
        /// <summary>The host's main window: the stand-in has none.</summary>
        public System.IntPtr MainWindowHandle => System.IntPtr.Zero;

        /// <summary>The host's main window's extents: none, as the stand-in has no window.</summary>
        public Autodesk.Revit.DB.Rectangle MainWindowExtents => null;

        public AddInCommandBinding CreateAddInCommandBinding(RevitCommandId revitCommandId)
        {
            if (Bindings.ContainsKey(revitCommandId))
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException($"The command {revitCommandId.Name} is already bound.");
            }
            var binding = new AddInCommandBinding(revitCommandId);
            Bindings[revitCommandId] = binding;
            return binding;
        }

        public void RemoveAddInCommandBinding(RevitCommandId revitCommandId) => Bindings.Remove(revitCommandId);

        /// <summary>Loads the add-ins of a manifest while the host runs, as the host's start loads them.</summary>
        public void LoadAddIn(string manifestPath, bool isUserAction) => AddInLoader(manifestPath);

        /// <summary>Loads the add-ins that a bundle's PackageContents.xml names, as the host's start loads them.</summary>
        public void LoadPackageContents(string packageContentsPath, bool isUserAction) => PackageContentsLoader(packageContentsPath);

        /// <summary>Stand-in plumbing: the host's own loading of a manifest, and of a bundle.</summary>
        public System.Action<string> AddInLoader { get; set; } = path => throw new Autodesk.Revit.Exceptions.InvalidOperationException("The host loads no add-ins.");
        public System.Action<string> PackageContentsLoader { get; set; } = path => throw new Autodesk.Revit.Exceptions.InvalidOperationException("The host loads no bundles.");

        public static bool CanPostCommand(RevitCommandId commandId) => commandId != null;

        /// <summary>Stand-in plumbing: the binding of a command, or null.</summary>
        public AddInCommandBinding GetBinding(RevitCommandId commandId) => Bindings.TryGetValue(commandId, out var binding) ? binding : null;

        /// <summary>Stand-in plumbing: every binding, in the order they were made.</summary>
        public IEnumerable<AddInCommandBinding> AllBindings => Bindings.Values;
    }
}
