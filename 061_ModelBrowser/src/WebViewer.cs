using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using ModelBrowser.Adapters;

namespace ModelBrowser
{
    /// <summary>
    /// The host's model browser content: the home page in a web browser control, the page's host object
    /// (HostApp, named "hostApp") and the page events of the dispatcher, posted to the page as web messages.
    /// </summary>
    public class WebViewer : UserControl, IEventObserver
    {
        private static readonly HashSet<string> allowedWebResources = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public WebBrowserControl browser;

        private readonly IBrowserControlAdapter browserAdapter;

        public Guid Id { get; } = Guid.NewGuid();

        public WebViewer()
        {
            browser = new WebBrowserControl { Name = "ModelBrowser" };
            browser.RegisterHostObjects += (sender, args) => args.RegisterHostObject("hostApp", new HostApp(browser));
            browser.Address = AddressHelper.GetHomePageUrl();
            browserAdapter = new Webview2BrowserControlAdapter(browser);
            Content = browser;
            EventDispatcher.Instance.AddObserver(this);
        }

        /// <summary>
        /// The web addresses that the page may load besides its own (the insight page and the hosts it loads from).
        /// </summary>
        public static IEnumerable<string> AllowedWebResources => allowedWebResources;

        public static void RegisterAllowedWebResource(string url)
        {
            allowedWebResources.Add(url);
        }

        public void HandleEvent(params object[] parameters)
        {
            browserAdapter.HandleEvent(null, parameters);
        }
    }
}
