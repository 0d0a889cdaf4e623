// Stand-in for the maker's embedded web browser control: a frame is about to load an address; a handler may cancel it.
using System;

namespace Autodesk.UI.Windows.WebOnDesktop.Controls
{
    public class FrameLoadStartEventArgs : EventArgs
    {
        public FrameLoadStartEventArgs(string url)
        {
            Url = url;
        }

        public string Url { get; }

        public bool Cancel { get; set; }
    }
}
