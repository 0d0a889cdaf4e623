using System;
using System.IO;
using System.Reflection;

namespace RevitAPIMacrosNextGen.Interop
{
    internal partial class AssemblyResolveScope
    {
        /// <summary>
        /// Finds an assembly that the runtime could not resolve as "&lt;simple name&gt;.dll" in the
        /// add-in folder; null lets the runtime report the failure.
        /// </summary>
        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            string assemblyPath = Path.Combine(m_addinDir, new AssemblyName(args.Name).Name + ".dll");
            return File.Exists(assemblyPath) ? Assembly.LoadFrom(assemblyPath) : null;
        }
    }
}
