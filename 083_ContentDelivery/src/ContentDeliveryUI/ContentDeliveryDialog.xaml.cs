/*
 * Hosts a web browser control in a child window of the host application and points it at a home
 * page chosen from a debug flag, an ini setting or the HostApp home page. The static constructor
 * fixes the name under which HostApp is exposed to script. For WebView2 it also builds a script
 * that assembles window.HostApp from async wrappers. The instance constructor registers the host
 * object, injects that script once the browser is initialized, and wires navigation and download
 * handlers. Navigation stays within an allow list of resource roots, other http/https links go to
 * the system browser, and downloads land in one lazily created folder that ClearDownloadFolder
 * deletes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.UI.Windows;
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UserInterfaceUtility.Framework.Locale;
using ContentDelivery;
using ContentDelivery.Resources;
using UserInterfaceUtility.Framework.Processes;

namespace ContentDeliveryUI
{
    public partial class ContentDeliveryDialog : ChildWindow
    {
        /// <summary>
        /// Runs once for the type, before any dialog is built, so both static readonly fields are
        /// shared by every instance and follow the browser implementation in effect at that moment.
        /// </summary>
        static ContentDeliveryDialog()
        {
            // In WebView2 .net does not have a mechanism to create wrapped hostobjects
            // in JavaScript this is normally done with the API:
            //
            // BrowserView.WebView2CoreWebView2.AddHostObjectToScript(HostAppName, ContentDelivery.HostApp.Instance);
            //
            // However it causes an object to be created for each instance of the entity
            // viz: window.HostApp.LoadID,
            //
            // Instead a global HostApp object will be created in JavaScript composed of wrappers to the results
            // from the host objects.

            if (WebBrowserControl.Implementation == BrowserImplementation.WebView2)
            {
                hostObjectName = "ContentDeliveryHostApp";

                // Only public instance methods declared on HostApp itself are wrapped;
                // IsSpecialName drops property accessors and event add/remove methods, so
                // properties such as HomePage get no wrapper.
                var methodInfoEnumerable =
                    typeof(HostApp).GetMethods(BindingFlags.DeclaredOnly |
                                                BindingFlags.Instance |
                                                BindingFlags.Public)
                    .Where(mi => !mi.IsSpecialName);

                var builder = new StringBuilder(string.Empty);

                // The creation of the result HostApp object is a bit complex as we need to be ready for
                // future instances of web views
                builder.Append("window.HostApp = window.HostApp");
                // The || keeps a window.HostApp that already exists in the document instead of
                // replacing it.
                builder.Append("|| {");
                foreach (var function in methodInfoEnumerable.Select(mi => mi.Name))
                {
                    // For a method named X this appends "X: async (...args) => await
                    // window.chrome?.webview?.hostObjects?.ContentDeliveryHostApp.X(...args),"; if
                    // the bridge is absent the optional chaining makes the call resolve to
                    // undefined rather than throw.
                    builder.Append(
                        $"{function}: async (...args) => await window.chrome?.webview?.hostObjects?.{hostObjectName}.{function}(...args),");
                }
                builder.Append("};");

                wrapHostObjectScript = builder.ToString();
            }
            else
            {
                // In the legacy browser the host object name is always `HostApp`
                hostObjectName = HostAppName;
                // A null script tells the initialization handler in the instance constructor to
                // inject nothing.
                wrapHostObjectScript = null;
            }
        }

        public string ContentData { get; set; }
        public string DownloadFolder { get; private set; }

        public bool ExecuteLoad { get; set; }

        /// <summary>
        /// Folder of the executing assembly; it must be set before GetHomePageUrl and the error
        /// page path are built from it.
        /// </summary>
        private string basePath = "";

        /// <summary>
        /// Roots that in-browser navigation may stay within; RegisterHandlers fills it and
        /// OnFrameLoadStart checks it.
        /// </summary>
        private List<string> m_allowedResourceUris = new List<string>();

        private const string HostAppName = "HostApp";
        private static readonly string hostObjectName;
        private static readonly string wrapHostObjectScript;
        private WebBrowserControl BrowserView;
        public ContentDeliveryDialog(UIApplication app)
        {
            SetParent(app.MainWindowHandle);

            WebBrowserControl webBrowserControl = new WebBrowserControl();
            webBrowserControl.Name = "BrowserView";
            webBrowserControl.Uid = "BrowserView";
            webBrowserControl.Background = System.Windows.Media.Brushes.White;
            webBrowserControl.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            webBrowserControl.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            webBrowserControl.Margin = new Thickness(0, 0, 0, 0);

            BrowserView = webBrowserControl;

            // BrowserView is created before InitializeComponent but added to m_mainPanel only at
            // the end, after its address and handlers are set.
            InitializeComponent();

            this.Title = ContentDelivery.Resources.ResourceMain.ContentBrowserWindowTitle;
            ExecuteLoad = false;

            // The host object is registered under hostObjectName, so script sees either the
            // wrapped name or HostApp, matching the static constructor's choice.
            BrowserView.RegisterHostObjects += (s, e) =>
                e.RegisterHostObject(hostObjectName, HostApp.Instance);

            BrowserView.IsBrowserInitializedChanged += (s, e) =>
            {
                // Injection waits for initialization; afterwards the script runs as each new
                // document is created, so every page gets window.HostApp.
                if (!e.IsBrowserInitialized)
                    return;

                // For WebView2 .net use below script to work around how WebView2 .net currently wraps .net objects
                if (!string.IsNullOrEmpty(wrapHostObjectScript))
                    BrowserView.AddScriptToExecuteOnDocumentCreated(wrapHostObjectScript);
            };

            // This is a global static variable for WebBrowserControl
            WebBrowserControl.EnableDevTools = Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("EnableDebugToolsInWebBrowserControl");

            // On closing, HostApp.Instance drops its reference to this window.
            Closing += OnWindowClosed;

            var assemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            this.basePath = System.IO.Directory.GetParent(assemblyPath).FullName;

            BrowserView.Address = GetHomePageUrl();
            BrowserView.ErrorPageAddress = Path.Combine(this.basePath, "resource", "err", "index.html");

            // Register Event Handlers
            RegisterHandlers();

            // Add BrowserView
            m_mainPanel.Children.Add(BrowserView);
        }

        private string GetHomePageUrl()
        {
            // For debug purposes
            if (Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("ContentService_StartFromDisk"))
            {
                return Path.Combine(this.basePath, "resource", "index.html");
            }

            string ini_url = Autodesk.Revit.ApplicationServices.Application.GetIniVarString("LoadAutodeskFamily", "LAFURL");
            if (ini_url.Length > 0) return ini_url;

            string homepageUrl = ContentDelivery.HostApp.Instance.HomePage;
            if (string.IsNullOrEmpty(homepageUrl))
            {
                HostApp.Instance.logJournalComment(@"LoadAutodeskFamily: Home Page Link extraction failed..using hardcoded link");
                homepageUrl = @"https://content-library.example";
            }

            var initiativeId = "INITIATIVE_ID";

            String[] homepageRelativePathToHomepage = { homepageUrl, initiativeId, "index.html" };

            return String.Join("/", homepageRelativePathToHomepage);
        }

        private void RegisterHandlers()
        {
            var currentDll = System.Uri.UnescapeDataString(
                new UriBuilder(System.Reflection.Assembly.GetExecutingAssembly().Location).Path);
            var currentPath = Path.GetDirectoryName(currentDll);
            var resourceAddress = new Uri(currentPath).AbsoluteUri;

            // In disk mode the home page already lies under the assembly folder, so that folder
            // alone is allowed.
            if (Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("ContentService_StartFromDisk"))
                m_allowedResourceUris.Add(resourceAddress);
            else
            {
                m_allowedResourceUris.Add(GetHomePageUrl());
                m_allowedResourceUris.Add(resourceAddress);
            }

            BrowserView.DownloadStarting += OnDownloadStarting;
            BrowserView.DownloadFinished += OnDownloadFinished;
            BrowserView.FrameLoadStart += OnFrameLoadStart;
        }

        private void OnFrameLoadStart(object sender, FrameLoadStartEventArgs e)
        {
            // A URL inside any allowed root loads in place; every other navigation is cancelled.
            String url = e.Url;
            foreach (String uri in m_allowedResourceUris)
            {
                if (IsWithinResource(url, uri))
                {
                    e.Cancel = false; // do not cancel
                    return;
                }
            }

            // Open URL in a browser
            try
            {
                // Only absolute http or https URLs are handed to the system browser; other schemes
                // are just blocked, and a failure while starting the process still cancels.
                if (Uri.TryCreate(e.Url, UriKind.Absolute, out Uri external)
                    && (external.Scheme == Uri.UriSchemeHttp || external.Scheme == Uri.UriSchemeHttps))
                {
                    ProcessUtils.ProcessStart(external.AbsoluteUri, null, true, true);
                }
                e.Cancel = true;
            }
            catch (Exception)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Scheme, host and port must match case-insensitively, then the path must extend the
        /// resource path at a segment boundary. With resource /lib, /lib and /lib/a match but
        /// /library does not; with /lib/ anything below it matches. Unparseable input returns
        /// false.
        /// </summary>
        private static bool IsWithinResource(string url, string resourceUri)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri target) ||
                !Uri.TryCreate(resourceUri, UriKind.Absolute, out Uri resource))
                return false;

            if (Uri.Compare(target, resource, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) != 0)
                return false;

            string targetPath = target.AbsolutePath;
            string resourcePath = resource.AbsolutePath;
            if (!targetPath.StartsWith(resourcePath, StringComparison.OrdinalIgnoreCase))
                return false;

            return targetPath.Length == resourcePath.Length
                || resourcePath.EndsWith("/", StringComparison.Ordinal)
                || targetPath[resourcePath.Length] == '/';
        }

        private void OnDownloadStarting(Object? sender, DownloadStartingEventArgs e)
        {
            // The folder is created on the first download and reused for later ones until
            // ClearDownloadFolder resets it.
            if (DownloadFolder == null)
            {
                DownloadFolder = ContentDeliveryBase.Loader.GenerateDownloadFolderName();
                Directory.CreateDirectory(DownloadFolder);
            }

            e.FolderName = DownloadFolder;
        }

        private void OnDownloadFinished(Object? sender, DownloadFinishedEventArgs e)
        {
            // The page is told through a download_complete event on document; the detail is a
            // fixed string, not the downloaded file's name.
            string script = "document.dispatchEvent(new CustomEvent('download_complete', { detail: 'add_fam_name_here' }));";
            BrowserView.ExecuteJavascript(script);
        }

        public void ClearDownloadFolder()
        {
            // Does nothing if no download has happened; after clearing, the next download creates
            // a new folder.
            if (DownloadFolder == null)
                return;

            ContentDeliveryBase.Loader.DeleteDownloadedContent(DownloadFolder);
            DownloadFolder = null;
        }

        private void OnWindowClosed(object sender, EventArgs e)
        {
            HostApp.Instance.MainWindow = null;
        }

        /// <summary>
        /// Returning true marks the help request as handled.
        /// </summary>
        protected override bool OnContextHelp()
        {
            LaunchHelp();
            return true;
        }

        public void LaunchHelp()
        {
            var helpSys = new ContextualHelp(ContextualHelpType.Topic, "HID_FAMILY_LOAD_CLOUD_DLG");
            helpSys.Launch();
        }

        private void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // We need listening to key Escape to avoid removing the call to Close()
            // in DefaultBehaviorWhenAccelKeyBinding handling, since that will lead
            // to crash while browsing in the add-in, ref. ADPTREVIT-39599.
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                // Closing here raises Closing, so OnWindowClosed also runs on Escape.
                this.Close();
            }
        }

    }
}
