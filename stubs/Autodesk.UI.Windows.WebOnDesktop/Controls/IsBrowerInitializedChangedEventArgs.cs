// Stand-in for the maker's embedded web browser control: the browser finished (or lost) its initialization.
using System;

namespace Autodesk.UI.Windows.WebOnDesktop.Controls
{
    public class IsBrowerInitializedChangedEventArgs : EventArgs
    {
        public IsBrowerInitializedChangedEventArgs(bool isBrowserInitialized)
        {
            IsBrowserInitialized = isBrowserInitialized;
        }

        public bool IsBrowserInitialized { get; }
    }
}
