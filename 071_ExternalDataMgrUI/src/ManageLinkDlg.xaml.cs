/*
 * Hosts a single Revit child window that embeds a web browser control, loads the management page
 * into it and exposes the shared ExternalDataMgrBrowserHost.Instance to that page under the name
 * "browserHost". ShowDialog keeps at most one dialog in the static m_instance field: it builds a
 * new dialog on the first call and otherwise only passes the new selection to the host. The
 * constructor binds the host to this dialog and browser, hands over the selection and asks for a
 * data update before the page address is set. On close, the dialog unbinds itself from the host,
 * runs any command worker left on the host, and clears m_instance so the next call builds a fresh
 * dialog.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.UI.Windows;
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using ExternalDataMgrUI.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ExternalDataMgrUI
{
    /// <summary>
    /// Interaction logic for ManageLinkDlg.xaml
    /// </summary>
    public partial class ManageLinkDlg : ChildWindow
    {
        /// <summary>
        /// Created in the constructor rather than in XAML, added to m_mainPanel, and handed to the
        /// browser host so the host can work with the same control.
        /// </summary>
        private WebBrowserControl m_browser;
        /// <summary>
        /// Set only by ShowDialog and cleared in OnClosed, so a closed dialog is never reused.
        /// </summary>
        private static ManageLinkDlg m_instance = null;

        /// <summary>
        /// A property defines whether the ExternalDataMgr dialog is modal
        /// </summary>
        public bool IsModal
        {
            // Starts as true and is never reassigned in this class, because the setter is private.
            get; private set;
        } = true;

        /// <summary>
        /// Constructor of ExternalDataMgr dialog
        /// </summary>
        /// <param name="uiApp">A Revit UIApplication</param>
        /// <param name="selection">A list Elementids</param>
        private ManageLinkDlg(UIApplication uiApp, IList<ElementId> selection)
        {
            InitializeComponent();
            Loaded += OnLoaded;
            Title = Resource.String_Tool_ManageLinks;

            // Developer tools in the embedded browser are turned on only when Revit's matching
            // debug flag is set.
            WebBrowserControl.EnableDevTools = Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("EnableDebugToolsInWebBrowserControl");

            SetParent(uiApp.MainWindowHandle);

            var webSetting = new WebBrowserControlSettings
            {
                CefSharpCompatibleObjectHosting = false
            };
            m_browser = new WebBrowserControl(webSetting)
            {
                Name = "browser",
                Uid = "BrowserView",
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                Margin = new Thickness(0, 0, 0, 0)
            };

            // Either the first dialog creates the host, or an existing host is rebound to this
            // dialog and its new browser. The calls below read
            // ExternalDataMgrBrowserHost.Instance, so this binding must come first.
            if (ExternalDataMgrBrowserHost.Instance == null)
            {
                var browserHost = new ExternalDataMgrBrowserHost(this, m_browser);
            }
            else
            {
                ExternalDataMgrBrowserHost.Instance.SetNewDialog(this, m_browser);
            }

            // The selection is stored before UpdateData(true) runs, so the update sees the current
            // selection.
            SetSelection(selection);
            ExternalDataMgrBrowserHost.Instance.UpdateData(true);

            // Both handlers are attached before Address is assigned, so the host object is offered
            // to the page and initialization is tracked for the first load.
            m_browser.RegisterHostObjects += (s, e) =>
            {
                e.RegisterHostObject("browserHost", ExternalDataMgrBrowserHost.Instance);
            };
            m_browser.IsBrowserInitializedChanged += BrowserOnIsBrowserInitializedChanged;
            m_browser.Address = GetHomePageUrl();

            this.m_mainPanel.Children.Add(m_browser);
        }

        private void BrowserOnIsBrowserInitializedChanged(
            object sender,
            Autodesk.UI.Windows.WebOnDesktop.Controls.IsBrowerInitializedChangedEventArgs
                e)
        {
            // The handler reacts only when the browser becomes initialized and ignores the change
            // back to false.
            if (e.IsBrowserInitialized)
            {
                ResetBrowserBackgroundColor();
            }
        }

        /// <summary>
        /// Load UI file
        /// </summary>
        public void Reload()
        {
            m_browser.Address = GetHomePageUrl();
        }

        /// <summary>
        /// Reset background color of browser with current selected Revit Color Theme
        /// </summary>
        public void ResetBrowserBackgroundColor()
        {
            var color = UIThemeManager.GetCurrentFrameBackgroundColor();

            // Alpha is fixed at 255, so the browser background is always opaque in the theme's
            // frame color.
            m_browser.BackgroundColor = System.Drawing.Color.FromArgb(
                    255, color.Red, color.Green, color.Blue);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            run_Helplink.Text = Resource.String_Hyperlink_Help;
        }

        /// <summary>
        /// Launch the link definition help topic in case context help is triggered.
        /// </summary>
        protected override bool OnContextHelp()
        {
            var help = new ContextualHelp(ContextualHelpType.ContextId, "HID_LINKED_DWG");
            help?.Launch();
            return true;
        }

        /// <summary>
        /// Start dialog show function.
        /// </summary>
        /// <param name="app">Revit UIApplication</param>
        /// <param name="selection">Selection ElementIds</param>
        public static void ShowDialog(UIApplication app, IList<Autodesk.Revit.DB.ElementId> selection)
        {

            if (m_instance == null)
            {
                m_instance = new ManageLinkDlg(app, selection);
            }
            else
            {
                m_instance.SetSelection(selection);
            }
            // This calls the parameterless ShowDialog inherited from the window, not this static
            // method.
            m_instance.ShowDialog();
        }

        /// <summary>
        /// Register the Closed event
        /// </summary>
        /// <param name="e">System-supplied event arguments</param>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // The host is detached from this dialog and browser before the dialog instance is
            // dropped.
            ExternalDataMgrBrowserHost.Instance?.SetNewDialog(null, null);

            // A worker left on the host is run through BeginInvoke, so it executes after the close
            // handling finishes. It is then cleared so it cannot run a second time.
            if (ExternalDataMgrBrowserHost.Instance.m_cmdWorker != null)
            {
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    ExternalDataMgrBrowserHost.Instance.m_cmdWorker.Execute(App.UIApp);
                    ExternalDataMgrBrowserHost.Instance.m_cmdWorker = null;
                }));
            }

            // Without this reset, the next ShowDialog would try to reuse a window that is already
            // closed.
            m_instance = null;
        }

        /// <summary>
        /// Self define Key_down event. When key Escape is down.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Closing here goes through OnClosed, so Escape causes the same host cleanup and
                // pending-worker run as any other close.
                this.Close();
            }
        }

        /// <summary>
        /// Get UI file URL name
        /// </summary>
        private string GetHomePageUrl()
        {
            // Normally loads resource\index.html from the folder that holds this assembly. With
            // the "Debug" flag set, it loads the page from a local development server instead.
            if (!App.IsDebugModeEnabled("Debug"))
            {
                return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"resource\index.html");
            }

            const string addin = "http://localhost:3000/";

            return addin;
        }

        /// <summary>
        /// Get current selected elements 
        /// </summary>
        /// <param name="selection">Selection list</param>
        private void SetSelection(IList<ElementId> selection)
        {
            // Does nothing when no host exists yet, so the selection is dropped in that case.
            if (ExternalDataMgrBrowserHost.Instance != null)
                ExternalDataMgrBrowserHost.Instance.m_selection = selection;
        }
    }
}
