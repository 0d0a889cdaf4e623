// Stand-in for the maker's embedded web browser control: a download of the page finished, into this file.
using System;

namespace Autodesk.UI.Windows.WebOnDesktop.Controls
{
    public class DownloadFinishedEventArgs : EventArgs
    {
        public DownloadFinishedEventArgs(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; }
    }
}
