using System;
using System.Windows.Threading;
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using Newtonsoft.Json;

namespace ModelBrowser.Adapters
{
    internal interface IBrowserControlAdapter
    {
        /// <summary>
        /// Address which was loaded into the control. This should be
        /// the same as WebBrowserControl.Address
        /// </summary>
        string Address { get; set; }

        /// <summary>
        /// Handle an event from WebOnDesktop
        /// </summary>
        /// <param name="eventStub">Internal Id of the event</param>
        /// <param name="args">Event arguments</param>
        void HandleEvent(object eventStub, params object[] args);
    }

    /// <summary>
    /// Forwards events to the page as web messages.
    /// </summary>
    internal class Webview2BrowserControlAdapter : IBrowserControlAdapter
    {
        /// <param name="webBrowserControl">The hosting control</param>
        internal Webview2BrowserControlAdapter(WebBrowserControl webBrowserControl)
        {
            // A null control is rejected at construction, so every later call can use it without
            // checks.
            webview2Browser = webBrowserControl ?? throw new ArgumentNullException();
        }

        public void HandleEvent(object eventStub, params object[] args)
        {
            // All arguments are serialized together as one JSON array, so the page always receives
            // an array; the event stub is never sent.
            string data = JsonConvert.SerializeObject(args);
            // Invoke blocks the calling thread until the message is posted on the control's UI
            // thread, which the control requires.
            webview2Browser.Dispatcher.Invoke(
                () =>
                {
                    webview2Browser.PostWebMessage(data);
                }, DispatcherPriority.Normal);
        }

        /// <summary>
        /// Reads and writes pass straight through to the hosted control.
        /// </summary>
        public string Address
        {
            get => webview2Browser.Address;

            set => webview2Browser.Address = value;
        }

        private readonly WebBrowserControl webview2Browser;
    }
}
