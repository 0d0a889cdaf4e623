/*
 * Builds the page shown in the debug-only dockable pane: a stretched web browser that loads
 * resource/index.html from the add-in's own folder. Unlike the dialog, it always exposes HostApp
 * under the name "HostApp" and injects no wrapper script. It also adds no navigation filter or
 * download handling, and it creates its browser after InitializeComponent rather than before.
 */
using System.IO;
using System.Reflection;
using System.Windows.Controls;
using Autodesk.UI.Windows;
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using Autodesk.Revit.UI;
using ContentDelivery;


namespace ContentDeliveryUI
{
    public partial class ContentDeliveryFrame : Page
    {
        private Autodesk.UI.Windows.WebOnDesktop.Controls.WebBrowserControl BrowserView;

        public ContentDeliveryFrame()
        {
            InitializeComponent();
            Autodesk.UI.Windows.WebOnDesktop.Controls.WebBrowserControl webBrowserControl = new Autodesk.UI.Windows.WebOnDesktop.Controls.WebBrowserControl();
            webBrowserControl.Name = "BrowserView";
            webBrowserControl.Uid = "BrowserView";
            webBrowserControl.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            webBrowserControl.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;

            BrowserView = webBrowserControl;

            BrowserView.RegisterHostObjects += (s, e) =>
                e.RegisterHostObject("HostApp", HostApp.Instance);

            // This is a global static variable for WebBrowserControl
            WebBrowserControl.EnableDevTools = Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("EnableDebugToolsInWebBrowserControl");

            BrowserView.Address = GetHomePageUrl();

            // Add BrowserView
            m_mainPanel.Children.Add(BrowserView);
        }

        private string GetHomePageUrl()
        {
            var assemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            var directoryInfo = System.IO.Directory.GetParent(assemblyPath);
            // The path follows the executing assembly's folder, so a DLL in C:\AddIn gives
            // C:\AddIn\resource\index.html.
            return Path.Combine(directoryInfo.FullName, "resource", "index.html");
        }
    }
}
