// Stand-in for the maker's embedded web browser control: the page asks to open a link in a new window.
using System;

namespace Autodesk.UI.Windows.WebOnDesktop.Controls
{
    public class NewWindowRequestedEventArgs : EventArgs
    {
        public NewWindowRequestedEventArgs(string uri)
        {
            Uri = uri;
        }

        public string Uri { get; }

        /// <summary>Set when the handler opened the link itself: the control opens no window.</summary>
        public bool Handled { get; set; }
    }
}
