/*
 * Declares a delegate type that takes a list of file strings.
 */
using System.Collections.Generic;

namespace ModelBrowser.CefHandlers
{
    public delegate void DragFilesStart(IList<string> files);
}
