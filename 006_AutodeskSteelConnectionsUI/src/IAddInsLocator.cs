/*
 * Exposes to COM, under a fixed GUID, one call that installs a locator given a path.
 */
using System.Runtime.InteropServices;
using System;

namespace Autodesk.SteelConnectionsUI
{
    [ComVisible(true)]
    [Guid("E6188E57-918C-4630-B635-D51196F6A116")]
    public interface IAddInsLocator
    {
        void InstallLocator(string path);
    }
}
