/*
 * Tracks add-in assemblies loaded in the current AppDomain and reports when their references
 * differ in version from assemblies already loaded. CreateInstance finds a loaded, non-dynamic
 * assembly by simple name or file path and caches one checker per assembly full name in the shared
 * s_rootAssemblies dictionary. GetRootAssemblyConflictsChecker lets a second full name share a
 * root's checker, and CheckVersionConflicts builds a text report of mismatches. All three hold the
 * Lock on s_lockObject while they scan or touch shared state. The static constructor creates that
 * state before any of them can run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace APIInterop
{
    public partial class AssemblyConflictsChecker
    {
        private string m_assemblyName;
        private string m_vendor;
        /// <summary>
        /// True while the AssemblyLoad handler is attached, so repeated LoadEventHandler calls
        /// attach it only once.
        /// </summary>
        private static bool s_isSettedEventHandler;
        private static bool s_isMsgBoxInprogress;
        private static Queue<Tuple<AssemblyConflictsChecker, string>> s_msgBoxQueue;
        /// <summary>
        /// Monitor target guarding s_rootAssemblies and the assembly scans below; created once in
        /// the static constructor.
        /// </summary>
        private static readonly object s_lockObject;

        /// <summary>
        /// Returns null when no matching assembly is loaded. Otherwise it returns the checker
        /// cached for that assembly's full name, creating and caching one on the first call, so two
        /// calls for the same assembly return the same object. The vendor argument only matters
        /// when a new checker is created.
        /// </summary>
        public static AssemblyConflictsChecker CreateInstance(string addinName, string vendor)
        {
            using (new Lock(s_lockObject))
            {
                Assembly addinAssembly = null;
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    // IsDynamic is tested first because reading Location on a dynamic assembly
                    // throws NotSupportedException; the first matching assembly wins.
                    if (!assembly.IsDynamic && (assembly.GetName().Name == addinName || assembly.Location == addinName))
                    {
                        addinAssembly = assembly;
                        break;
                    }
                }

                if (addinAssembly == null)
                {
                    return null;
                }

                // The cache key is the full name, which includes version, culture and public key
                // token, so two versions of one simple name get separate checkers.
                string fullName = addinAssembly.FullName;
                if (s_rootAssemblies.ContainsKey(fullName))
                {
                    return s_rootAssemblies[fullName];
                }

                // The checker stores the simple name, not the path, even when addinName was a file
                // path.
                AssemblyConflictsChecker checker = new AssemblyConflictsChecker(addinAssembly.GetName().Name, vendor);
                s_rootAssemblies[fullName] = checker;
                return checker;
            }
        }

        public static string CheckVersionConflicts(string assemblyForCheckName)
        {
            using (new Lock(s_lockObject))
            {
                Assembly assemblyForCheck = null;
                List<string> conflicts = new List<string>();
                Dictionary<string, Version> loadedVersions = new Dictionary<string, Version>();

                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Version version = assembly.GetName().Version;
                    string name = assembly.GetName().Name;
                    // Keyed by simple name, so when two versions of one name are loaded, the one
                    // later in GetAssemblies order is used for comparison; dynamic assemblies are
                    // recorded here too.
                    loadedVersions[name] = version;
                    if (!assembly.IsDynamic)
                    {
                        if (assembly.GetName().Name == assemblyForCheckName || assembly.Location == assemblyForCheckName)
                        {
                            assemblyForCheck = assembly;
                        }
                    }
                }

                if (assemblyForCheck != null)
                {
                    foreach (AssemblyName reference in assemblyForCheck.GetReferencedAssemblies())
                    {
                        // References to assemblies that are not loaded are never reported.
                        // Version's != compares by value, and a reference with a null version
                        // against a loaded one counts as a conflict.
                        if (loadedVersions.ContainsKey(reference.Name) && loadedVersions[reference.Name] != reference.Version)
                        {
                            string referenceVersion = reference.Version != null ? reference.Version.ToString() : "";
                            conflicts.Add(string.Format("Addin's module {0} of version {1} conflicts with same preloaded module of version {2}",
                                reference.Name, referenceVersion, loadedVersions[reference.Name]));
                        }
                    }
                }

                if (conflicts.Count > 0)
                {
                    string fileName = Path.GetFileName(assemblyForCheckName);
                    // The header is added only when there is at least one conflict, which keeps
                    // the no-conflict result empty.
                    conflicts.Insert(0, string.Format(": Assembly version conflict in some references in {0} assembly", fileName));
                }

                return string.Join("\n", conflicts);
            }
        }

        public static void LoadEventHandler()
        {
            if (!s_isSettedEventHandler)
            {
                AppDomain currentDomain = AppDomain.CurrentDomain;
                System.AssemblyLoadEventHandler handler = new System.AssemblyLoadEventHandler(AssemblyLoadEventHandler);
                currentDomain.AssemblyLoad += handler;
                s_isSettedEventHandler = true;
            }
        }

        public static void UnLoadEventHandler()
        {
            if (s_isSettedEventHandler)
            {
                AppDomain currentDomain = AppDomain.CurrentDomain;
                // A new delegate for the same static method compares equal to the one added
                // earlier, so -= removes the attached handler.
                System.AssemblyLoadEventHandler handler = new System.AssemblyLoadEventHandler(AssemblyLoadEventHandler);
                currentDomain.AssemblyLoad -= handler;
                s_isSettedEventHandler = false;
            }
        }

        public string AssemblyName
        {
            get { return m_assemblyName; }
            set { m_assemblyName = value; }
        }

        public string Vendor
        {
            get { return m_vendor; }
            set { m_vendor = value; }
        }

        /// <summary>
        /// Runs once, before any static member is used, so the lock object and collections exist
        /// before the first Lock is taken.
        /// </summary>
        static AssemblyConflictsChecker()
        {
            s_isSettedEventHandler = false;
            s_isMsgBoxInprogress = false;
            s_rootAssemblies = new Dictionary<string, AssemblyConflictsChecker>();
            s_msgBoxQueue = new Queue<Tuple<AssemblyConflictsChecker, string>>();
            s_lockObject = new object();
        }

        private AssemblyConflictsChecker(string assemblyName, string vendor)
        {
            m_assemblyName = assemblyName;
            m_vendor = vendor;
        }

        /// <summary>
        /// Returns null if the root full name was never registered. Otherwise it also stores the
        /// same checker under assemblyFullName, replacing any earlier entry, so later lookups for
        /// that assembly share the root's checker.
        /// </summary>
        private static AssemblyConflictsChecker GetRootAssemblyConflictsChecker(string rootAssemblyFullName, string assemblyFullName)
        {
            using (new Lock(s_lockObject))
            {
                if (!s_rootAssemblies.ContainsKey(rootAssemblyFullName))
                {
                    return null;
                }

                AssemblyConflictsChecker checker = s_rootAssemblies[rootAssemblyFullName];
                s_rootAssemblies[assemblyFullName] = checker;
                return checker;
            }
        }
    }
}
