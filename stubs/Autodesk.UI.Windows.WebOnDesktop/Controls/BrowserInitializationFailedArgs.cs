// Stand-in for the maker's embedded web browser control: the browser engine could not be initialized.
using System;

namespace Autodesk.UI.Windows.WebOnDesktop.Controls
{
    public class BrowserInitializationFailedArgs : EventArgs
    {
        public BrowserInitializationFailedArgs(Exception exception)
        {
            Exception = exception;
        }

        /// <summary>Why the engine failed.</summary>
        public Exception Exception { get; }
    }
}
