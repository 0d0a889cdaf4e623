/*
 * Hosts a web page inside a child window and exposes an Interop.HostApp object to the page's
 * script, so the page can read and report parameter choices. The static constructor picks the host
 * object name for the active browser implementation. For WebView2 it also builds a script that
 * makes the object callable as window.HostApp. Each instance constructor builds HostApp from its
 * own arguments and then calls initialize, which creates the browser, registers the host object,
 * records the allowed URI prefixes and hooks navigation. OnFrameLoadStart keeps navigation within
 * those prefixes and sends other web links to the default browser. The public getters forward to
 * HostApp and are read after the dialog closes.
 */
using Autodesk.UI.Windows;
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System;

namespace UnifiedParameters.Views
{
    public partial class EditParametersWindow : Autodesk.UI.Windows.ChildWindow
    {
        /// <summary>
        /// URI prefixes allowed to load inside the embedded browser. RegisterBrowserHandlers fills
        /// it, and OnFrameLoadStart matches against it by case-insensitive prefix.
        /// </summary>
        private List<string> m_allowedResourceUris = new List<string>();
        private string basePath = "";
        /// <summary>
        /// Assigned in every constructor before initialize runs, because the host-object
        /// registration set up there hands this object to the page.
        /// </summary>
        private readonly Interop.HostApp hostApp = null;
        /// <summary>
        /// Name the page's host object is registered under. The static constructor sets it once for
        /// all windows.
        /// </summary>
        private static readonly string hostObjectName;
        private static readonly string wrapHostObjectScript;
        public WebBrowserControl browser;
        /// <summary>
        /// With WebView2, the script maps each HostApp function name onto an async call through
        /// chrome.webview.hostObjects. For example, functions a and b give window.HostApp =
        /// window.HostApp || {a: async (...args) =&gt; await
        /// window.chrome?.webview?.hostObjects?.UPSHostObject.a(...args),b: ...,};. The || keeps
        /// any existing window.HostApp, and JavaScript accepts the trailing comma.
        /// </summary>
        static EditParametersWindow()
        {
            if (WebBrowserControl.Implementation != BrowserImplementation.WebView2)
            {
                // Other implementations register the object directly as HostApp, so no wrapper
                // script is needed.
                hostObjectName = "HostApp";
                wrapHostObjectScript = null;
            }
            else
            {
                hostObjectName = "UPSHostObject";

                //since WebView2 supports host object functions only on this form:
                //chrome.webview.hostObjects.[DisplayName].[functionName]
                //we need to wrap it by JS, so that we could call it as:
                //window.HostApp.[functionName]
                System.Text.StringBuilder wrapperScriptBuilder = new System.Text.StringBuilder();

                wrapperScriptBuilder.Append("window.HostApp = window.HostApp || {");
                foreach (var obj in Interop.HostApp.HostObjectFunctions)
                {
                    wrapperScriptBuilder.Append($"{obj}: async (...args) => await window.chrome?.webview?.hostObjects?.{hostObjectName}.{obj}(...args),");
                }
                // The doubled brace in the interpolated string closes the object literal as "};".
                wrapperScriptBuilder.Append($"}};");
                wrapHostObjectScript = wrapperScriptBuilder.ToString();
            }
        }

        /// <summary>
        /// Public constructor whose HostApp is built from the window alone.
        /// </summary>
        public EditParametersWindow(IntPtr parentHandler)
        {
            hostApp = new Interop.HostApp(this);
            initialize(parentHandler);
        }

        internal EditParametersWindow(
           IntPtr parentHandler,
           Autodesk.Revit.DB.Document doc,
           Autodesk.Revit.DB.ForgeTypeId requiredDataType,
           Autodesk.Revit.DB.ProjectParameterAccess projectParameters,
           IList<string> paramNames,
           bool requireCategoryBinding)
        {
            hostApp = new Interop.HostApp(
                this,
                doc,
                requiredDataType,
                projectParameters,
                paramNames,
                requireCategoryBinding);
            initialize(parentHandler);
        }

        internal EditParametersWindow(
           IntPtr parentHandler,
           Autodesk.Revit.DB.Document doc,
           IList<Autodesk.Revit.DB.ForgeTypeId> prohibitedDataTypes,
           Autodesk.Revit.DB.ProjectParameterAccess projectParameters,
           IList<string> paramNames,
           bool requireCategoryBinding)
        {
            hostApp = new Interop.HostApp(
                this,
                doc,
                prohibitedDataTypes,
                projectParameters,
                paramNames,
                requireCategoryBinding);
            initialize(parentHandler);
        }

        internal EditParametersWindow(
           IntPtr parentHandler,
           Autodesk.Revit.DB.Document doc,
           Autodesk.Revit.DB.ProjectParameterAccess projectParameters)
        {
            hostApp = new Interop.HostApp(
                this,
                doc,
                projectParameters);
            initialize(parentHandler);
        }

        private void initialize(IntPtr parentHandler)
        {
            Name = "EditParametersWindow";
            // Dev tools follow a Revit debug-mode switch. EnableDevTools is set on the
            // WebBrowserControl type, not on this instance.
            bool enableDebugTools = Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("EnableDebugToolsInWebBrowserControl");
            WebBrowserControl.EnableDevTools = enableDebugTools;
            // Makes the native host window the WPF owner, so the dialog stays above it.
            var win = new System.Windows.Interop.WindowInteropHelper(this);
            win.Owner = parentHandler;

            InitializeComponent();
            this.browser = new Autodesk.UI.Windows.WebOnDesktop.Controls.WebBrowserControl(new Autodesk.UI.Windows.WebOnDesktop.Controls.WebBrowserControlSettings() { CefSharpCompatibleObjectHosting = false })
            {
                Name = "browser",
                Uid = "BrowserView",
                Background = System.Windows.Media.Brushes.White,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
                Margin = new System.Windows.Thickness(0)
            };

            // The minimize and maximize buttons are hidden once the native window exists.
            SourceInitialized += EditParameterslWindow_SourceInitialized;

            Title = Properties.Resources.String_Revit_EditParametersWindowTitle;
            // register hostApp under global object
            var name = hostObjectName;
            // The handler captures the local copy of the name and passes the HostApp instance each
            // time the browser asks for host objects.
            browser.RegisterHostObjects += (s, e) =>
            {
                e.RegisterHostObject(name, hostApp);
            };
            // The allowed prefixes and navigation handler are attached before Address is set, so
            // they are in place for the first navigation.
            RegisterBrowserHandlers();
            browser.Address = GetPageUrl();

            // The error page is loaded from resource/err/index.html beside the running assembly.
            basePath = Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName;
            browser.ErrorPageAddress = Path.Combine(basePath, "resource", "err", "index.html");

            m_mainPanel.Children.Add(browser);
        }

        private void RegisterBrowserHandlers()
        {
            // AssemblyName.Location is marked as encoded as a URI, but not actually properly encoded as a URI.
            // Converting it to a normal path, and then declaring it as an EscapedString to make it a proper uri.
            string assemblyLocation = new UriBuilder(Assembly.GetExecutingAssembly().Location).Path;
            string encodedAssemblyLocation = Uri.UnescapeDataString(assemblyLocation);
            string assemblyAbsoluteUri = new Uri(Path.GetDirectoryName(encodedAssemblyLocation)).AbsoluteUri;

            // For debbuging.
            // For testing using javascript in debug tools (f12).
            const string debugDiskLoaderKey = "UnifiedParametersService_StartFromDisk";
            // In disk mode, GetPageUrl points under the assembly folder, so the folder prefix
            // alone covers the page. Otherwise the full remote page URL is allowed as a prefix as
            // well, so query or fragment variants of it also match.
            if (Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet(debugDiskLoaderKey))
            {
                m_allowedResourceUris.Add(assemblyAbsoluteUri);
            }
            else
            {
                m_allowedResourceUris.Add(GetPageUrl());
                m_allowedResourceUris.Add(assemblyAbsoluteUri);
            }

            browser.FrameLoadStart += OnFrameLoadStart;
            browser.IsBrowserInitializedChanged += Browser_IsBrowserInitializedChanged;
        }

        /// <summary>
        /// Runs only once the browser reports it is initialized. The WebView2 wrapper is then added
        /// to run on every new document, ahead of the page's own script.
        /// </summary>
        private void Browser_IsBrowserInitializedChanged(object sender, IsBrowerInitializedChangedEventArgs e)
        {
            if (!e.IsBrowserInitialized)
                return;

            //in WebView2 mode we need to wrap host object functions by js
            if (WebBrowserControl.Implementation == BrowserImplementation.WebView2 && !string.IsNullOrEmpty(wrapHostObjectScript))
                browser.AddScriptToExecuteOnDocumentCreated(wrapHostObjectScript);
        }
        /// <summary>
        /// In disk mode it returns resource\index.html under the assembly folder. Otherwise it
        /// joins the home page, "revit", a version and "index.html": home page h with version v1
        /// gives h/revit/v1/index.html. An empty home page is written to the journal and replaced
        /// by a constant. The version becomes the Misc/UPSVersion ini value only when the switch
        /// key is set and that value is not blank.
        /// </summary>
        public static string GetPageUrl()
        {

            const string debugDiskLoaderKey = "UnifiedParametersService_StartFromDisk";
            if (Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet(debugDiskLoaderKey))
            {
                string path = Helpers.Utility.GetAssemblyFolder();
                return Path.Combine(path, "resource\\index.html");
            }
            else
            {
                string productionHomePage = EApplication.HomePage;
                if (string.IsNullOrEmpty(productionHomePage))
                {
                    UIFrameworkServices.JournalService.outputComment("LoadCloudParameters: Home Page Link extraction failed..using hardcoded link");

                    productionHomePage = "https://parameters.example";
                }
                string version = "v1";
                const string debugSwitchVersionKey = "UnifiedParametersService_SwitchVersion";
                if (Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet(debugSwitchVersionKey))
                {
                    var debugKeyValue = Autodesk.Revit.ApplicationServices.Application.ReadRevitIniString("Misc", "UPSVersion");
                    if (!string.IsNullOrEmpty(debugKeyValue.Trim()))
                    {
                        version = debugKeyValue;
                    }
                }

                return string.Join("/", productionHomePage, "revit", version, "index.html");
            }
        }



        /// <summary>
        /// These getters only forward to HostApp. selectParameter reads GetParametersToAddToProject
        /// after ShowDialog returns.
        /// </summary>
        public string GetGroupTypeId() => hostApp.GetGroupTypeId();

        public List<Interop.ParameterClosure> GetParametersToAddToProject()
        {
            return hostApp.GetParametersToAddToProject();
        }

        public IDictionary<string, string> GetDependencies()
        {
            return hostApp.GetDependencies();
        }

        public IList<string> GetBindings()
        {
            return hostApp.GetBindings();
        }

        private void EditParameterslWindow_SourceInitialized(object sender, EventArgs e)
        {
            this.HideMinimizeAndMaximizeButtons();
        }

        /// <summary>
        /// For example, a file URI under the assembly folder matches a prefix and loads in place,
        /// an https link to another site opens in the default browser and is cancelled here, and a
        /// mailto link is simply cancelled.
        /// </summary>
        void OnFrameLoadStart(object sender, FrameLoadStartEventArgs e)
        {

            // Check if it's an allowed local resource URI
            string requestedUri = e.Url;
            foreach (string allowedUri in m_allowedResourceUris)
            {
                if (requestedUri.StartsWith(allowedUri, StringComparison.OrdinalIgnoreCase))
                {
                    e.Cancel = false;
                    return;
                }
            }

            // Only web links are handed to the User's default browser; anything else is not navigated.
            if (!Uri.TryCreate(requestedUri, UriKind.Absolute, out Uri externalUri) ||
                (externalUri.Scheme != Uri.UriSchemeHttp && externalUri.Scheme != Uri.UriSchemeHttps))
            {
                e.Cancel = true;
                return;
            }

            // If launching the browser throws, the exception is swallowed and the link is still
            // not navigated.
            try
            {
                // Open links in the User's default browser, rather than in Revit.
                UserInterfaceUtility.Framework.Processes.ProcessUtils.ProcessStart(externalUri.AbsoluteUri, null, true, true);
                // Cancelling after the launch keeps the embedded view on its current page while
                // the link opens outside.
                e.Cancel = true;
            }
            catch (Exception)
            {
                e.Cancel = true;
            }
        }
    }
}
