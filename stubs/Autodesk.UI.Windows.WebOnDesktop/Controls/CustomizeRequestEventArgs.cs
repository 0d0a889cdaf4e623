// Stand-in for the maker's embedded web browser control: a request the page is about to send, which a handler may change.
using System;
using System.Net;

namespace Autodesk.UI.Windows.WebOnDesktop.Controls
{
    public class CustomizeRequestEventArgs : EventArgs
    {
        public CustomizeRequestEventArgs(string address)
        {
            Address = address;
        }

        public string Address { get; }

        public WebHeaderCollection Headers { get; } = new WebHeaderCollection();

        /// <summary>The request's method and body, when the handler sends it as another kind of request (e.g. a POST).</summary>
        public string Method { get; set; } = "GET";
        public byte[] PostData { get; set; }

        /// <summary>Set when the handler changed the request.</summary>
        public bool Handled { get; set; }
    }
}
