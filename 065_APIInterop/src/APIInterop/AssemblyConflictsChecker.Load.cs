using System;
using System.Collections.Generic;
using System.Reflection;

namespace APIInterop
{
    public partial class AssemblyConflictsChecker
    {
        /// <summary>
        /// Checkers keyed by assembly full name: each add-in's root assembly, and each assembly it
        /// brought in, which maps onto its root's checker.
        /// </summary>
        private static Dictionary<string, AssemblyConflictsChecker> s_rootAssemblies;

        /// <summary>
        /// An assembly that a registered assembly references joins that assembly's root checker
        /// when it loads.
        /// </summary>
        private static void AssemblyLoadEventHandler(object sender, AssemblyLoadEventArgs args)
        {
            Assembly loaded = args.LoadedAssembly;
            string loadedName = loaded.GetName().Name;
            using (new Lock(s_lockObject))
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (assembly == loaded || assembly.IsDynamic || !s_rootAssemblies.ContainsKey(assembly.FullName))
                    {
                        continue;
                    }
                    foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
                    {
                        if (reference.Name == loadedName)
                        {
                            GetRootAssemblyConflictsChecker(assembly.FullName, loaded.FullName);
                            return;
                        }
                    }
                }
            }
        }
    }
}
