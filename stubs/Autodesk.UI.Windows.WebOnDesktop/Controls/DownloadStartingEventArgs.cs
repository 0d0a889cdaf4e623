// Stand-in for the maker's embedded web browser control: the page starts a download; a handler names the folder it goes to.
using System;

namespace Autodesk.UI.Windows.WebOnDesktop.Controls
{
    public class DownloadStartingEventArgs : EventArgs
    {
        public DownloadStartingEventArgs(string url)
        {
            Url = url;
        }

        public string Url { get; }

        public string FolderName { get; set; }
    }
}
