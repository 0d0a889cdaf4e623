// Stand-in for the maker's embedded web browser control: the page asks for the host objects its script may call.
using System;
using System.Collections.Generic;

namespace Autodesk.UI.Windows.WebOnDesktop.Controls
{
    public class RegisterHostObjectsEventArgs : EventArgs
    {
        /// <summary>Stand-in plumbing: the objects registered, by the name the page's script uses.</summary>
        public IDictionary<string, object> HostObjects { get; } = new Dictionary<string, object>();

        public void RegisterHostObject(string name, object hostObject) => HostObjects[name] = hostObject;
    }
}
