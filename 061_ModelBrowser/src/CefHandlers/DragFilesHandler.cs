using System.Collections.Generic;
using CefSharp;
using CefSharp.Wpf;
using ModelBrowser.ExternalLogging;

namespace ModelBrowser.CefHandlers
{
    /// <summary>
    /// Receives the list of file paths being dragged.
    /// </summary>
    public delegate void DragFilesStart(IList<string> files);
}
