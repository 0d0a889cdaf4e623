/*
 * Supplies the WPF page hosted in the Changes dockable pane. It loads the model-changes web
 * component into an embedded browser and registers an ExternalModelChangesBrowserInterop object
 * under the script name "HostApp". SetupDockablePane tells Revit how to place the pane, and the
 * other methods forward data from DockablePaneHelper to the interop, which calls the page's
 * JavaScript.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;

using Autodesk.Revit.UI;
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using Autodesk.Revit.ApplicationServices;
using System.Windows.Interop;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Events;
using Autodesk.CoordinationModelDB;
using System.Windows.Controls.Primitives;
using Autodesk.Revit.UI.Events;
using Autodesk.LightboxDB;

namespace Autodesk.LightboxUI
{
    /// <summary>
    /// Interaction logic for ExternalModelChangesPanePage.xaml
    /// </summary>
    
    public partial class ExternalModelChangesPanePage : Page, IDockablePaneProvider
    {
        public ExternalModelChangesBrowserInterop HostApp { get; set; }

        public ExternalModelChangesPanePage()
        {
            InitializeComponent();

            try
            {
                ConfigurationHelper.Instance.Initialize();

                var ui = new WebUI.ModelChangesWebComponent();
                this.browser.Address = ui.GetUri();

                // The interop always receives "en" from here.
                string currlang = "en";

                HostApp = new ExternalModelChangesBrowserInterop(this.browser, currlang);
                // The same interop object is registered each time the browser raises
                // RegisterHostObjects.
                this.browser.RegisterHostObjects += (s, e) => e.RegisterHostObject("HostApp", HostApp);

                WebBrowserControl.EnableDevTools = Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("EnableDebugToolsInWebBrowserControl");
            }
            catch (Exception ex)
            {
                // Setup errors are written to the console, and the page is still constructed.
                System.Console.WriteLine("ModelChangesBrowserUI :" + ex.Message);
            }
        }

        ~ExternalModelChangesPanePage()
        {

        }

        public void SetupDockablePane(DockablePaneProviderData data)
        {
            data.FrameworkElement = this;
            data.InitialState = new DockablePaneState();
            // Docked on the right, at least 300 wide, and hidden until shown through
            // DockablePaneHelper.Show.
            data.InitialState.DockPosition = DockPosition.Right;
            data.InitialState.MinimumWidth = 300;
            data.VisibleByDefault = false;
        }

        public void SelectionChanged(JSExternalModelElementData param)
        {
            // Called on the page's UI thread through the dispatcher in DockablePaneHelper; the
            // next three methods are reached the same way.
            HostApp.SelectionChanged(param);
        }

        public void ChangesDataUpdated(JSExternalModelChangesData param)
        {
            HostApp.ChangesDataUpdated(param);
        }

        public void DocDataUpdated(JSRevitDocState param)
        {
            HostApp.DocDataUpdated(param);
        }

        public void ShowDuringCheckForChanges(bool show)
        {
            HostApp.ShowLoading(show);
        }
    }
}
