// Stand-in for the maker's embedded web browser control: it renders no page; an element event sent to it comes back as the page's DOM event.
// Once loaded it counts as initialized: it asks for the host objects, raises IsBrowserInitializedChanged and reports the
// frame of its address loaded; scripts it is given are kept, not run.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.UI.Windows.WebOnDesktop.Controls
{
    public class WebBrowserControl : Control
    {
        public static readonly RoutedEvent DomElementEventEvent = EventManager.RegisterRoutedEvent(
            "DomElementEvent", RoutingStrategy.Bubble, typeof(DomElementEventEventHandler), typeof(WebBrowserControl));

        public event DomElementEventEventHandler DomElementEvent
        {
            add => AddHandler(DomElementEventEvent, value);
            remove => RemoveHandler(DomElementEventEvent, value);
        }

        public WebBrowserControl()
        {
            Loaded += (s, e) =>
            {
                var hostObjects = new RegisterHostObjectsEventArgs();
                RegisterHostObjects?.Invoke(this, hostObjects);
                HostObjects = hostObjects.HostObjects;
                IsBrowserInitializedChanged?.Invoke(this, new IsBrowerInitializedChangedEventArgs(true));
                FrameLoadStart?.Invoke(this, new FrameLoadStartEventArgs(Address));
                FrameLoaded?.Invoke(this, new FrameLoadedEventArgs(Address) { IsMainFrame = true, Success = true });
            };
        }

        public WebBrowserControl(WebBrowserControlSettings settings) : this()
        {
        }

        /// <summary>The engine the control is built on: the stand-in plays the WebView2 one.</summary>
        public static BrowserImplementation Implementation { get; set; } = BrowserImplementation.WebView2;

        public static bool EnableDevTools { get; set; }

        public string Address { get; set; }

        /// <summary>Whether the page's DOM events are reported.</summary>
        public bool EnableDomElementEvents { get; set; } = true;

        /// <summary>The page shown when the address fails to load.</summary>
        public string ErrorPageAddress { get; set; }

        public System.Drawing.Color BackgroundColor { get; set; }

        public event EventHandler<IsBrowerInitializedChangedEventArgs> IsBrowserInitializedChanged;
        public event EventHandler<BrowserInitializationFailedArgs> BrowserInitializationFailed;
        public event EventHandler<RegisterHostObjectsEventArgs> RegisterHostObjects;
        public event EventHandler<FrameLoadedEventArgs> FrameLoaded;
        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;
        public event EventHandler<NewWindowRequestedEventArgs> NewWindowRequested;
        public event EventHandler<CustomizeRequestEventArgs> CustomizeRequest;
        public event EventHandler<DownloadStartingEventArgs> DownloadStarting;
        public event EventHandler<DownloadFinishedEventArgs> DownloadFinished;
        public event EventHandler<ResourceHandlerRequestedEventArgs> ResourceHandlerRequested;

        /// <summary>Wraps a function the page handed in, to be called back later.</summary>
        public IJavaScriptCallback CreateJavaScriptCallback(object function) => new JavaScriptCallback(function);

        /// <summary>Stand-in plumbing: the host objects the page was given, the virtual hosts mapped to folders, the scripts given.</summary>
        public IDictionary<string, object> HostObjects { get; private set; } = new Dictionary<string, object>();
        public IDictionary<string, string> VirtualHostFolders { get; } = new Dictionary<string, string>();
        public IList<string> Scripts { get; } = new List<string>();
        public IList<string> WebMessages { get; } = new List<string>();

        /// <summary>Sends the page a message: no page runs here, so it is kept.</summary>
        public void PostWebMessage(string message) => WebMessages.Add(message);

        /// <summary>Moves the native browser window over the control: the stand-in has no native window.</summary>
        public void UpdateWindowPos() { }

        public void SetVirtualHostNameToFolderMapping(string hostName, string folderPath) => VirtualHostFolders[hostName] = folderPath;

        public Task<string> AddScriptToExecuteOnDocumentCreated(string script)
        {
            Scripts.Add(script);
            return Task.FromResult(Scripts.Count.ToString());
        }

        /// <summary>No page runs here: the script is kept and answers nothing.</summary>
        public Task<string> ExecuteJavascript(string script)
        {
            Scripts.Add(script);
            return Task.FromResult<string>(null);
        }

        /// <summary>Closes the browser: its host objects and pending messages go.</summary>
        public void CloseBrowser(bool forceClose)
        {
            HostObjects.Clear();
            WebMessages.Clear();
        }

        /// <summary>No page is loaded here, so there is no cache to clear.</summary>
        public Task ClearBrowsingDataAsync() => Task.CompletedTask;

        /// <summary>Dispatches a DOM event of the given type to the element at the XPath; the page reports it back.</summary>
        public void SendElementEvent(string type, string elementXPath, string data)
        {
            RaiseEvent(new DomElementEventEventArgs(DomElementEventEvent, this, type, elementXPath, data));
        }
    }
}
