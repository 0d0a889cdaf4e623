// Stand-in for the maker's embedded web browser control: a frame of the page finished loading.
using System;

namespace Autodesk.UI.Windows.WebOnDesktop.Controls
{
    public class FrameLoadedEventArgs : EventArgs
    {
        public FrameLoadedEventArgs(string url)
        {
            Url = url;
        }

        public string Url { get; }
    }
}
