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

        /// <summary>Whether the frame is the page's main one, not one of its sub-frames.</summary>
        public bool IsMainFrame { get; set; } = true;

        public bool Success { get; set; } = true;
    }
}
