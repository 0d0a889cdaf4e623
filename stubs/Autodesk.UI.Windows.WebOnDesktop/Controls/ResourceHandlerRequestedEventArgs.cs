// Stand-in for the maker's embedded web browser control: a request of the page that a handler may answer with a local file.
using System;

namespace Autodesk.UI.Windows.WebOnDesktop.Controls
{
    public class ResourceHandlerRequestedEventArgs : EventArgs
    {
        public ResourceHandlerRequestedEventArgs(string requestUrl)
        {
            RequestUrl = requestUrl;
        }

        public string RequestUrl { get; }

        /// <summary>Set when the handler answers the request: with the file at ResourcePath, readable by the page's origin when AllowCors.</summary>
        public bool Handled { get; set; }
        public string ResourcePath { get; set; }
        public bool AllowCors { get; set; }
    }
}
