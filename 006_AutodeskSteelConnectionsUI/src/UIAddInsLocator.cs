/*
 * Helps the runtime find add-in assemblies it cannot load on its own. InstallLocator registers two
 * folders under a given root and hooks AppDomain.AssemblyResolve; the handler then probes those
 * folders in order and loads the first matching DLL.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Autodesk.SteelConnectionsUI
{
    [Guid("9DE962FD-B3DA-41CC-BE22-574349BC261B"), ComVisible(true)]
    public class UIAddInsLocator : IAddInsLocator
    {
        private List<string> _paths = new List<string>();
        public UIAddInsLocator()
        {
        }

        /// <summary>
        /// Each call adds the folders and subscribes the handler again.
        /// </summary>
        public void InstallLocator(string path)
        {
            _paths.Add(path + "\\AddIns\\SteelConnections");
            _paths.Add(path + "\\AddIns\\SteelConnections\\Extensions");
            AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolve;
        }
        #region AssemblyResolve
        private Assembly AssemblyResolve(object sender, ResolveEventArgs args)
        {
            Assembly assembly = null;
            // Reduces a display name such as "Foo, Culture=neutral" to "Foo", or "Foo.dll" to
            // "Foo"; a name with neither skips the search.
            int index = args.Name.IndexOf(",");
            if (index == -1)
            {
                index = args.Name.IndexOf(".dll");
            }
            if (index > -1)
            {
                string name = args.Name.Substring(0, index);
                foreach (string path in _paths)
                {
                    var location = Path.Combine(path, name + ".dll");
                    if (File.Exists(location))
                    {
                        assembly = Assembly.LoadFrom(location);
                    }
                    if (assembly != null)
                    {
                        break;
                    }
                }
            }
            // Null lets the runtime report the load failure as usual.
            return assembly;
        }
        #endregion
    }
}
