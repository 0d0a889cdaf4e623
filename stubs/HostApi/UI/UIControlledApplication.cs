// Stand-in for the host's API: the user interface as add-ins see it while they start.
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.UI
{
    public class UIControlledApplication
    {
        private readonly UIApplication m_uiApplication;

        public UIControlledApplication(UIApplication uiApplication)
        {
            m_uiApplication = uiApplication;
            ControlledApplication = new ControlledApplication(uiApplication.Application);
        }

        public ControlledApplication ControlledApplication { get; }

        /// <summary>The id of the add-in whose OnStartup runs: the host sets it from the add-in's manifest.</summary>
        public Autodesk.Revit.DB.AddInId ActiveAddInId { get => ControlledApplication.ActiveAddInId; set => ControlledApplication.ActiveAddInId = value; }

        /// <summary>The host's main window: the stand-in has none.</summary>
        public System.IntPtr MainWindowHandle => System.IntPtr.Zero;

        /// <summary>The host's running user interface, which the host's own add-ins reach from here.</summary>
        public UIApplication getUIApplication() => m_uiApplication;

        /// <summary>Shows the content (a WPF element) in the host's model browser; the stand-in keeps it.</summary>
        public void SetModelBrowserContent(object content) => ModelBrowserContent = content;

        /// <summary>Stand-in plumbing: what the model browser shows.</summary>
        public object ModelBrowserContent { get; private set; }

        /// <summary>The same running user interface, as the host's own add-ins read it from its field.</summary>
        public UIApplication m_uiapplication => m_uiApplication;

        public event System.EventHandler<Autodesk.Revit.UI.Events.ThemeChangedEventArgs> ThemeChanged { add => m_uiApplication.ThemeChanged += value; remove => m_uiApplication.ThemeChanged -= value; }
        public event System.EventHandler<Autodesk.Revit.UI.Events.ViewActivatedEventArgs> ViewActivated { add => m_uiApplication.ViewActivated += value; remove => m_uiApplication.ViewActivated -= value; }
        public event System.EventHandler<Autodesk.Revit.UI.Events.IdlingEventArgs> Idling { add => m_uiApplication.Idling += value; remove => m_uiApplication.Idling -= value; }
        public event System.EventHandler<Autodesk.Revit.UI.Events.DockableFrameVisibilityChangedEventArgs> DockableFrameVisibilityChanged { add => m_uiApplication.DockableFrameVisibilityChanged += value; remove => m_uiApplication.DockableFrameVisibilityChanged -= value; }
        public event System.EventHandler<Autodesk.Revit.UI.Events.DockableFrameFocusChangedEventArgs> DockableFrameFocusChanged { add => m_uiApplication.DockableFrameFocusChanged += value; remove => m_uiApplication.DockableFrameFocusChanged -= value; }
        public event System.EventHandler<Autodesk.Revit.UI.Events.ApplicationClosingEventArgs> ApplicationClosing { add => m_uiApplication.ApplicationClosing += value; remove => m_uiApplication.ApplicationClosing -= value; }
        public event System.EventHandler<Autodesk.Revit.UI.Events.TransferringProjectStandardsEventArgs> TransferringProjectStandards { add => m_uiApplication.TransferringProjectStandards += value; remove => m_uiApplication.TransferringProjectStandards -= value; }
        public event System.EventHandler<Autodesk.Revit.UI.Events.TransferredProjectStandardsEventArgs> TransferredProjectStandards { add => m_uiApplication.TransferredProjectStandards += value; remove => m_uiApplication.TransferredProjectStandards -= value; }

        public event System.EventHandler<Autodesk.Revit.UI.Events.SelectionChangedEventArgs> SelectionChanged { add => m_uiApplication.SelectionChanged += value; remove => m_uiApplication.SelectionChanged -= value; }

        public event System.EventHandler<Autodesk.Revit.UI.Events.DialogBoxShowingEventArgs> DialogBoxShowing { add => m_uiApplication.DialogBoxShowing += value; remove => m_uiApplication.DialogBoxShowing -= value; }

        public RibbonPanel CreateRibbonPanel(string panelName) => m_uiApplication.CreateRibbonPanel(panelName);

        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider) => m_uiApplication.RegisterDockablePane(id, title, provider);

        public DockablePane GetDockablePane(DockablePaneId id) => m_uiApplication.GetDockablePane(id);

        public System.Collections.Generic.List<RibbonPanel> GetRibbonPanels() => m_uiApplication.RibbonPanels;

        /// <summary>An add-in that asks again for a command it bound gets its own binding back (to take its handlers off).</summary>
        public AddInCommandBinding CreateAddInCommandBinding(RevitCommandId revitCommandId)
        {
            var bound = m_uiApplication.GetBinding(revitCommandId);
            if (bound != null && ActiveAddInId != null && bound.AddInId?.GUID == ActiveAddInId.GUID)
            {
                return bound;
            }
            var binding = m_uiApplication.CreateAddInCommandBinding(revitCommandId);
            binding.AddInId = ActiveAddInId;
            return binding;
        }

        public void RemoveAddInCommandBinding(RevitCommandId revitCommandId) => m_uiApplication.RemoveAddInCommandBinding(revitCommandId);

        /// <summary>Registers the add-in's builder of context menu items under a name.</summary>
        public void RegisterContextMenu(string name, IContextMenuCreator creator) => ContextMenuCreators[name] = creator;

        /// <summary>Stand-in plumbing: the context menu builders registered, by name.</summary>
        public System.Collections.Generic.Dictionary<string, IContextMenuCreator> ContextMenuCreators { get; } = new System.Collections.Generic.Dictionary<string, IContextMenuCreator>();
    }
}
