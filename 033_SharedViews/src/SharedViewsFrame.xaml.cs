using Autodesk.Revit;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.SSONET;
using Autodesk.Revit.UI;
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Controls;

namespace SharedViews
{
    public partial class SharedViewsFrame : Page, IDockablePaneProvider
    {
        public CreateButtonState ShowCreate { get; set; }

        private static readonly string hostObjectName;
        private static readonly string wrapHostObjectScript;

        /// <summary>
        /// A static constructor only executes logic when it's used for the first time.
        /// Since it's static, all code within its class shares the same constructor.
        /// So the logic below only executes once and then defines a set of static properties used by this class.
        /// </summary>
        static SharedViewsFrame()
        {
            // Only WebView2 gets its own host object name and wrapper script. Other engines
            // register as "HostObject" and get no script.
            if (WebBrowserControl.Implementation != BrowserImplementation.WebView2)
            {
                // the cefSharpCompatibleObjectHosting must be false for Shared Views.
                hostObjectName = "HostObject";
                wrapHostObjectScript = null;
                return;
            }

            // We introduced the SharedViewsHostObject in Cloud 17 for WebView2 only.
            // We don't want to break BrowserExtension in Forge in CEF for now.
            hostObjectName = "SharedViewsHostObject";

            // This builds the script used below to set window.HostObject.[METHOD] = window.chrome?.webview?.hostObjects?.SharedViewsHostObject.[METHOD]
            StringBuilder sb = new StringBuilder();
            // The "||" keeps an existing window.HostObject. Each listed function forwards its
            // arguments to the matching WebView2 host object method and awaits the result.
            sb.Append("window.HostObject = window.HostObject || {");
            foreach (string func in HostObject.HostObjectFunctions)
            {
                sb.Append($"{func}: async (...args) => await window.chrome?.webview?.hostObjects?.{hostObjectName}.{func}(...args),");
            }
            sb.Append("};");

            // Watches the DOM until the first element with class MuiButton-startIcon shows up. It
            // then reports that once and stops observing.
            sb.Append("let observer = new MutationObserver(function() {");
            sb.Append("   if (document.getElementsByClassName('MuiButton-startIcon')[0]) {");
            sb.Append("      observer.disconnect();");
            sb.Append("      window.HostObject.notifyUploadIconRendered();");
            sb.Append("   }");
            sb.Append("});");
            sb.Append("observer.observe(document, {attributes: false, childList: true, characterData: false, subtree:true});");

            wrapHostObjectScript = sb.ToString();
        }

        WebBrowserControl m_browser;
        AdWebServieceObserver m_observer;
        bool m_observerRegistered;
        HostObject m_hostObject;
        // Local files handed to the page by StartUpload; only these are served through https://local/.
        private readonly HashSet<string> m_uploadFilePaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        #region url
        private Autodesk.Revit.ApplicationServices.LanguageType m_LanguageType = Autodesk.Revit.ApplicationServices.LanguageType.Unknown;
        const string StagingURL = "https://panel-staging.example/";
        const string ProdURL = "https://panel.example/";
        string m_currentURL = "";
        #endregion

        public SharedViewsFrame(SharedViewController sharedViewController, LanguageType language, CreateButtonState showCreate)
        {
            m_LanguageType = language;
            ShowCreate = showCreate;
            m_observer = new AdWebServieceObserver();
            WebBrowserControl.EnableDevTools = Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("EnableDebugToolsInWebBrowserControl");
            
            m_browser = new WebBrowserControl(new WebBrowserControlSettings
            {
                CefSharpCompatibleObjectHosting = false // default value
            })
            {
                Name = "browser",
                Uid = "BrowserView",
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch,
                VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch
            };
            // Removed again in onUnloaded through the observer id.
            AdWebServicesBase.GetInstance().AddObserver(m_observer);
            m_observerRegistered = true;

            this.Unloaded += onUnloaded;
            this.Loaded += onLoaded;
            m_observer.ServerChangedEvent += ServerChanged;

            InitializeComponent();
            // Create the host object after initializing components to avoid null results when accessing it.
            m_hostObject = new HostObject(m_observer, sharedViewController, m_browser, this);
            // The host object is registered on every RegisterHostObjects event, under the name
            // chosen by the static constructor.
            m_browser.RegisterHostObjects += (s, e) =>
            {
                e.RegisterHostObject(hostObjectName, m_hostObject);
            };
            
            m_browser.ErrorPageAddress = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "Resources\\Offline.html");

            m_browser.FrameLoaded += SharedViewsBrowser_FrameLoadEnd;
            m_browser.CustomizeRequest += Browser_CustomizeRequest;
            m_browser.ResourceHandlerRequested += Browser_ResourceHandlerRequested;

            // I'm not sure what's causing the double initialization, but we need to prevent the host object from being registered multiple times.
            // a script will be run after the browser is initialized if the host object is defined.
            m_browser.IsBrowserInitializedChanged += Browser_IsBrowserInitializedChanged;

            m_dockpanel.Children.Add(m_browser);
        }

        private void Browser_ResourceHandlerRequested(object sender, ResourceHandlerRequestedEventArgs e)
        {
            if (e.RequestUrl.Contains("https://local/"))
            {
                e.Handled = true;

                string base64EncodedUrl = e.RequestUrl.Substring("https://local/".Length);
                byte[] base64EncodedBytes = Convert.FromBase64String(base64EncodedUrl);
                string localFileUrl = Encoding.UTF8.GetString(base64EncodedBytes);
                Uri uri = new Uri(localFileUrl);
                // Non-file URLs are left to the default handling.
                if (!uri.IsFile)
                {
                    e.Handled = false;
                    return;
                }

                string localPath = uri.LocalPath;
                bool isUploadFile;
                lock (m_uploadFilePaths)
                {
                    isUploadFile = m_uploadFilePaths.Contains(localPath);
                }
                // Only paths registered by StartUpload are served. The set ignores case, and paths
                // are never removed from it.
                if (!isUploadFile)
                {
                    e.Handled = false;
                    return;
                }

                // AllowCors lets the remote page read the local response.
                e.ResourcePath = localPath;
                e.AllowCors = true;
            }
        }

        private void Browser_CustomizeRequest(object sender, CustomizeRequestEventArgs e)
        {
            if (e.Address.Contains("https://local/"))
            {
                e.Handled = true; // Stops Web browsers from blocking the request.
            }
        }

        private void Browser_IsBrowserInitializedChanged(object sender, IsBrowerInitializedChangedEventArgs e)
        {
            if (!e.IsBrowserInitialized)
            {
                return;
            }

            // Run the script so the HostObject is defined and does not cause errors in the shared views frame.
            if (WebBrowserControl.Implementation == BrowserImplementation.WebView2
                && !string.IsNullOrEmpty(wrapHostObjectScript))
            {
                // Runs on every new document, so the wrapper exists before the page's own scripts
                // call window.HostObject.
                m_browser.AddScriptToExecuteOnDocumentCreated(wrapHostObjectScript);
            }
        }

        private void SharedViewsBrowser_FrameLoadEnd(object sender, FrameLoadedEventArgs e)
        {
            if (!e.IsMainFrame)
                return;
            // disable the body scrollbar since the second one is too narrow. Every function should be in sub-windows.
            Dispatcher.BeginInvoke(new Func<Task<string>>(() => { return m_browser.ExecuteJavascript("document.body.style.overflow = 'hidden'"); }));
        }
        /// <summary>
        /// Show the message string in journal.
        /// </summary>
        /// <param name="message">The string show up in journal</param>
        internal void AsyncEventJournal(string message)
        {
            Dispatcher.Invoke(() =>
            {
                // Dispatcher.Invoke blocks the caller until the journal write finishes on the UI
                // thread.
                AddInJournalClient.JournalWriter.WriteComment(message);
                AddInJournalClient.JournalWriter.WriteAsyncEvent(message, () => { }, -1);
            }
            );
        }

        /// <summary>
        /// Clean up all installed listeners. 
        /// </summary>
        private void onUnloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only the observer is removed. The event handlers stay attached, so a reload keeps
            // the same subscriptions.
            AdWebServicesBase.GetInstance().RemoveObserver(m_observer.GetId());
            m_observerRegistered = false;
        }
        private void onLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!m_observerRegistered)
            {
                AdWebServicesBase.GetInstance().AddObserver(m_observer);
                m_observerRegistered = true;
            }
            UpdateSharedFrameBackground();
        }

        public void StartUpload(UploadSession uploadSession)
        {
            if (m_browser != null)
            {
                // The url is a base64 encoded string of a file url.
                // We want to use it to trick the web browser control into thinking its loading the file url.
                // However, for security reasons, we'll actually be loading the file with a registered Browser_ResourceHandlerRequested event.
                // This event ensures we're loading the right file.
                Uri fileUri = new Uri(uploadSession.FileFullPath);
                string fileUrl = fileUri.AbsoluteUri;
                lock (m_uploadFilePaths)
                {
                    // Stored as LocalPath so it matches uri.LocalPath in
                    // Browser_ResourceHandlerRequested.
                    m_uploadFilePaths.Add(new Uri(fileUrl).LocalPath);
                }
                byte[] fileUrlBytes = Encoding.UTF8.GetBytes(fileUrl);
                string base64EncodedFileUrl = Convert.ToBase64String(fileUrlBytes);
                string resourceUrl = "https://local/" + base64EncodedFileUrl;

                // Names are escaped for a quoted JavaScript string. Id is a 32-character hex GUID,
                // and size and URL hold only digits or Base64 characters.
                string js = $"window.startUpload('{uploadSession.Id}', " +
                    $"'{HttpUtility.JavaScriptStringEncode(uploadSession.CollaborationFileName)}', " +
                    $"'{HttpUtility.JavaScriptStringEncode(uploadSession.DisplayName)}', " +
                    $"'{uploadSession.FileSize}', " +
                    $"'{resourceUrl}');";

                Dispatcher.BeginInvoke(new Func<Task<string>>(() => { return m_browser.ExecuteJavascript(js); }));
            }
        }

        public void CancelUpload(string uploadId)
        {
            if (m_browser != null)
            {
                string js = "window.cancelUpload('" + uploadId + "')";
                Dispatcher.BeginInvoke(new Func<Task<string>>(() => { return m_browser.ExecuteJavascript(js); }));
            }
            Utility.LogJournal("User cancelled the upload task.", false);
        }

        ~SharedViewsFrame()
        {
        }

        public void SetupDockablePane(DockablePaneProviderData data)
        {
            data.FrameworkElement = this;

            data.InitialState = new DockablePaneState();
            //The dockPosition need to be set, otherwise lead to a crash.
            //DockPosition_Invisible is a value from enum DockPosition_SharedViews, which not a part of APIs.
            //However, this is the value to setup dockablePane into floating window state.
            //This change of behavior in R19 is to fix WEBSITE-18570.
            data.InitialState.DockPosition = (DockPosition)59421;
            // Minimum width is in WPF device-independent units.
            data.InitialState.MinimumWidth = 300;
            data.VisibleByDefault = false;
        }

        /// <summary>
        /// Query values come from fixed strings or helpers and are appended without URL encoding.
        /// </summary>
        private string buildPanelUrl(Autodesk.Revit.ApplicationServices.LanguageType language, CreateButtonState showCreate)
        {
            string theme = (UIThemeManager.CurrentTheme == Autodesk.Revit.UI.UITheme.Dark) ? "dark-blue" : "light";
            StringBuilder urlBuilder = new StringBuilder();

            urlBuilder.Append(AdWebServicesBase.GetInstance().IsUsingStagingServer() ? StagingURL : ProdURL);
            urlBuilder.Append("?lang=" + ProductionHelper.getLanguageCode(language, ProductionHelper.LanguageTag.Java));
            urlBuilder.Append("&scheme=" + theme);
            urlBuilder.Append("&showCreate=" + GetButtonStatusStr(showCreate));
            urlBuilder.Append("&product=Revit");
            urlBuilder.Append("&version=" + ProductionHelper.VersionNumber);
            urlBuilder.Append("&uploadFileFromPanel=true");

            return urlBuilder.ToString();
        }

        /// <summary>
        /// Server change event handler when user switch from Production to Staging server.
        /// </summary>
        private void ServerChanged()
        {
            Utility.LogJournal("SharedViewsFrame ServerChanged is triggered", false);
            // This controls frame navigation only. When change user success, shared views will navigate to new environment by the HostObject instead.
            if (IsAddressInitialized)
            {
                LoadSharedViewsUrl();
            }
        }

        public void ThemeChanged()
        {
            // There's no way to set the theme directly, instead navigating to a url with the theme set on it causes the frontend to navigate to the themed version.
            LoadSharedViewsUrl();
            UpdateSharedFrameBackground();
        }

        public bool LoadSharedViewsUrl()
        {
            // The url when the theme changed will be the same. Navigating to the same url results in the title being set but the url not actually being renavigated.
            // This makes the webview be unusable, so only navigate a new url when its different.
            string newUrl = this.buildPanelUrl(m_LanguageType, ShowCreate);
            // Returns false and keeps IsAddressInitialized unchanged when the URL is the same.
            if (newUrl == m_currentURL)
                return false;
            m_browser.Address = newUrl;

            m_currentURL = newUrl;
            IsAddressInitialized = true;
            return true;
        }

        // the background color informs the loading color users see the revit frame.
        // this was better not to be done through HostObject.
        private void UpdateSharedFrameBackground()
        {
            // This may throw if FrameColor is null in the current UI Theme.
            try
            {
                Autodesk.Revit.DB.Color c = UIThemeManager.GetCurrentFrameBackgroundColor();
                m_dockpanel.Background = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(c.Red, c.Green, c.Blue));
            }
            catch (Exception exception)
            {
                Utility.LogJournal("Failed to Update Shared View Background: " + exception.Message, false);
            }
        }

        /// <summary>
        /// The Disabled state maps to "disabled" and is not a boolean.
        /// </summary>
        static private string GetButtonStatusStr(CreateButtonState state)
        {
            switch (state)
            {
                case CreateButtonState.Show:
                    return "true";
                case CreateButtonState.Hide:
                    return "false";
                case CreateButtonState.Disabled:
                    return "disabled";
                default:
                    // This is defensive code and should not happen at all.
                    return "true";
            }
        }
        public bool IsAddressInitialized
        {
            get; private set;
        }

        public bool IsLoading { get; private set; }
    }
}
