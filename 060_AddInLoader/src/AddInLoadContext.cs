using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using System.Collections.Concurrent;

namespace AddInLoader;

/// <summary>
/// This is a simple context than runs AddIn assemblies from the requested plugin folder
/// and automatically resolves dependency assemblies referenced with relative paths.
/// </summary>
public class AddInLoadContext : AssemblyLoadContext
{
    /// <summary>
    /// One context per key for the whole process; a context is never removed, so every plug-in
    /// loaded with the same key shares it and its resolvers.
    /// </summary>
    private static ConcurrentDictionary<string, AddInLoadContext> s_contexts = new ConcurrentDictionary<string, AddInLoadContext>();

    /// <summary>
    /// Folders of every plug-in loaded into this context. Step 4.2 searches them in the order they
    /// were added.
    /// </summary>
    private HashSet<string> m_addInFolders = new HashSet<string>();

    /// <summary>
    /// Keyed by the plug-in's full path, so loading the same plug-in twice reuses one resolver.
    /// </summary>
    private ConcurrentDictionary<string, AssemblyDependencyResolver> m_resolvers = new ConcurrentDictionary<string, AssemblyDependencyResolver>();

    /// <summary>
    /// Non-collectible: assemblies loaded here stay loaded until the process ends. Only the first
    /// logger passed to any context is kept and used by all of them.
    /// </summary>
    private AddInLoadContext(string name, ILogger logger) : base(name, isCollectible: false)
    {
        if (AddInLoadContext.Logger == null)
        {
            AddInLoadContext.Logger = logger;
        }
    }

    internal static ILogger? Logger { get; set; } = null;

    static AddInLoadContext()
    {
        // Also hooks the default context, so its failed lookups use the same resolution order. For
        // the default context the order stops after step 3, because step 4 needs an
        // AddInLoadContext.
        Default.Resolving += DefaultContextAssemblyResolver;
    }

    /// <summary>
    /// This is the API to load AddIn assemblies to on-demand created load context
    /// </summary>
    public static Assembly? LoadAddInAssembly(string addInAssemblyFullPath, string contextName, ILogger logger)
    {
        string pluginDirectory = Path.GetDirectoryName(addInAssemblyFullPath)!;
        // A blank name gives one context per plug-in folder. Named contexts ignore case and
        // surrounding spaces, so " tools " and "TOOLS" share one context.
        string contextKey = string.IsNullOrWhiteSpace(contextName) ? pluginDirectory : contextName.Trim().ToUpper();
        AddInLoadContext context = s_contexts.GetOrAdd(contextKey, (_) => { return new AddInLoadContext(contextKey, logger); });
        // The folder and resolver must be registered before the load below, because resolving the
        // plug-in's own dependencies reads them.
        context.m_addInFolders.Add(pluginDirectory!);
        context.AddResolver(addInAssemblyFullPath);
        return context.LoadMainAddInAssembly(addInAssemblyFullPath);
    }

    private Assembly? LoadMainAddInAssembly(string addInAssemblyFullPath)
    {
        AssemblyName addInAssemblyName = AssemblyName.GetAssemblyName(addInAssemblyFullPath);
        // Loading by name rather than by path sends even the main assembly through Load. A copy
        // already loaded elsewhere with the same version is then reused.
        return LoadFromAssemblyName(addInAssemblyName);
    }

    private static Assembly? DefaultContextAssemblyResolver(AssemblyLoadContext context, AssemblyName name) => Load(context, name);

    protected override Assembly? Load(AssemblyName assemblyName) => Load(this, assemblyName);

    /// <summary>
    /// This method is the core assembly resolver    
    /// The order of resolving assemblies is the following:
    /// 1: Check if an assembly with the same version has already been loaded to ANY context
    /// 2: Check if a Revit core asembly that comes with AddInLoader has already been loaded
    /// 3: Check if a match can be found in the AddInLoader executing folder
    /// 4: Resolve the assembly based on the AssemblyDependencyResolver
    /// 5: Resolve the assembly based on the other plugin folders - basically service assemblies or dynamically loaded downloaded assemblies
    /// </summary>
    private static Assembly? Load(AssemblyLoadContext context, AssemblyName? assemblyName)
    {
        try
        {
            if (assemblyName == null)
            {
                return null;
            }

            // Matches on name and culture only, in every load context. The version checks below
            // pick from this list.
            var similarAssemblies = GetSimilarAssembliesInAnyContext(assemblyName).ToList();

            // #1: LOOKUP IF THERE IS AN ASSEMBLY WITH SAME VERSION ALREADY LOADED
            Assembly? sameVersionAssembly = similarAssemblies.FirstOrDefault(asm => assemblyName.IsSameVersion(asm.GetName()));
            // The first same-version match in any context wins, so one assembly identity is shared
            // across plug-ins.
            if (sameVersionAssembly != null)
            {
                return sameVersionAssembly; // this is to return the already loaded assembly
            }

            // #2: CHECK IF THE REQUESTED ASSEMBLY IS A REVIT CORE ASSEMBLY - CURRENTLY IS ASSUMED THAT ADDINLOADER AND REVIT EXE FOLDER ARE THE SAME
            Assembly? loadedRevitCurrentAssembly = similarAssemblies.FirstOrDefault(loadedassembly => loadedassembly.IsRevitCoreAssembly());
            // A host core assembly of any version is returned, so add-ins bind to the copy the
            // host already loaded and not to their own.
            if (loadedRevitCurrentAssembly != null)
            {
                return loadedRevitCurrentAssembly; // this is to return the loaded from a correct Revit context
            }

            // #3: ATTEMPT TO LOAD FROM LOADER FOLDER - THIS IS CORE PART TO RESOLVE THE ASSEMBLIES
            // THIS WOULD ALLOW TO BIND ASSEMBLIES WITH THE SAME VERSION AND GET THE CORRECT REVIT OR OTHER API
            string executingAssemblyPath = Assembly.GetExecutingAssembly().Location;
            string executingAssemblyPluginFolder = Path.GetDirectoryName(executingAssemblyPath)!;
            string? executingAssemblyPluginPath = assemblyName.FindMatchingAssemblyInFolder(executingAssemblyPluginFolder);
            if (!string.IsNullOrEmpty(executingAssemblyPluginPath))
            {
                // LoadFrom puts the file into the default context, not the requesting one.
                return Assembly.LoadFrom(executingAssemblyPluginPath);
            }

            // #4: ATTEMPT TO RESOLVE WITH THE CONTEXTS
            AddInLoadContext? addInContext = context as AddInLoadContext;
            // Contexts other than AddInLoadContext, including the default, have no resolvers or
            // folders and stop here.
            if (addInContext == null)
            {
                return null;
            }

            // 4.1: Check if any of the resolvers found a match
            string? dependencyAssemblyPath = addInContext.m_resolvers.Values
                .Select(resolver => new { resolver, path = resolver.ResolveAssemblyToPath(assemblyName) })
                .Where(x => !string.IsNullOrEmpty(x.path))
                .Select(x => x.path)
                .FirstOrDefault();

            // The first resolver that returns a path wins. Resolvers are enumerated in no
            // guaranteed order.
            Assembly? dependencyAssembly = LoadAssembly(context, dependencyAssemblyPath, similarAssemblies, assemblyName.FullName);
            if (dependencyAssembly != null)
            {
                return dependencyAssembly;
            }

            // 4.2: Check if any other plugin folder has an assembly that matches the requested one
            // This is related to the cases when service-like .dlls are not direct dependencies, just .dlls placed in the "depenencies" folder
            // These may have to be loaded dynamically.
            executingAssemblyPluginPath = addInContext.m_addInFolders
                .Select(folder => new { folder, path = assemblyName.FindMatchingAssemblyInFolder(folder) })
                .Where(x => !string.IsNullOrEmpty(x.path))
                .Select(x => x.path)
                .FirstOrDefault();

            dependencyAssembly = LoadAssembly(context, executingAssemblyPluginPath, similarAssemblies, assemblyName.FullName);
            if (dependencyAssembly != null)
            {
                return dependencyAssembly;
            }

            return null;
        }
        catch (Exception ex)
        {
            string assemblyName_FullNameAppendedSentence = string.Empty;
            if (assemblyName != null && !string.IsNullOrEmpty(assemblyName.FullName))
            {
                assemblyName_FullNameAppendedSentence = assemblyName.FullName;
            }
            // Exceptions are logged and swallowed; returning null lets the runtime try its own
            // fallback or raise the load failure.
            AddInLoadContext.Logger?.ReportError("Revit Assembly Load context failed to process requested assembly " + assemblyName_FullNameAppendedSentence + ". " + ex.Message);
            return null;
        }
    }

    private static Assembly? LoadAssembly(AssemblyLoadContext context, string? assemblyPath, IEnumerable<Assembly> similarAssemblies, string requestedAssembly)
    {
        if (context == null || string.IsNullOrEmpty(assemblyPath))
        {
            return null;
        }
        // If the file at this path has a version already loaded anywhere, that copy is returned so
        // no duplicate is loaded.
        if (similarAssemblies != null && similarAssemblies.Any())
        {
            AssemblyName? assemblyName = AssemblyName.GetAssemblyName(assemblyPath);
            if (assemblyName != null)
            {
                Assembly? sameVersion = similarAssemblies.FirstOrDefault(loadedAssembly => assemblyName.IsSameVersion(loadedAssembly.GetName()));
                if (sameVersion != null)
                {
                    return sameVersion;
                }
            }
        }
        // The default context cannot be loaded into through LoadFromAssemblyPath here, so LoadFrom
        // is used for it instead.
        if (context != Default)
        {
            Assembly? assembly = context.LoadFromAssemblyPath(assemblyPath);
            if (assembly != null)
            {
                AddInLoadContext? addInContext = context as AddInLoadContext;
                addInContext?.LogAssemblyLoad(requestedAssembly, assembly);
            }
            return assembly;
        }
        return Assembly.LoadFrom(assemblyPath);
    }

    /// <summary>
    /// Only the dependency manifests of plug-ins are searched. If none matches, IntPtr.Zero hands
    /// the lookup back to the runtime's default probing.
    /// </summary>
    protected override IntPtr LoadUnmanagedDll(string unmanagedDllName)
    {
        string? unmagedDependencyPath = m_resolvers.Values
            .Select(resolver => new { resolver, path = resolver.ResolveUnmanagedDllToPath(unmanagedDllName) })
            .Where(x => !string.IsNullOrEmpty(x.path))
            .Select(x => x.path)
            .FirstOrDefault();
        if(!string.IsNullOrEmpty(unmagedDependencyPath))
        {
            return LoadUnmanagedDllFromPath(unmagedDependencyPath);
        }
        return IntPtr.Zero;
    }

    private void AddResolver(string requestingAsemblyFullName)
    {
        m_resolvers.GetOrAdd(requestingAsemblyFullName, (_) => new AssemblyDependencyResolver(requestingAsemblyFullName));
    }

    private static Assembly? FindAssemblyInContext(AssemblyName? requestedAssembly, AssemblyLoadContext context, bool compareVersions = true)
    {
        if (requestedAssembly == null)
        {
            return null;
        }
        // Throws if one context holds two matching assemblies, for example two versions when
        // versions are ignored.
        return context.Assemblies.SingleOrDefault(assembly => requestedAssembly.Matches(assembly.GetName(), compareVersions));
    }

    private static Assembly? FindAssemblyInAnyContext(AssemblyName assemblyName)
    {
        Assembly? requestedAssembly = null;
        // Returns the first same-version match, in the order AssemblyLoadContext.All enumerates
        // the contexts.
        IEnumerable<Assembly?> requestedAssemblies = AssemblyLoadContext.All.Select(context => FindAssemblyInContext(assemblyName, context));
        requestedAssembly = requestedAssemblies.FirstOrDefault(x => x != null);
        return requestedAssembly;
    }

    private static IEnumerable<Assembly> GetSimilarAssembliesInAnyContext(AssemblyName? assemblyName)
    {
        if(assemblyName == null)
        {
            return new List<Assembly>();
        }
        var requestedAssemblies = AssemblyLoadContext.All.Select(context => new { context, assembly = FindAssemblyInContext(assemblyName, context, false) });
        // At most one assembly per context, because of the single-match rule above.
        return requestedAssemblies.Where(x => x.assembly != null)!.Select(x => x.assembly!);
    }

    private void LogAssemblyLoad(string requestedAssemblyName, Assembly assembly)
    {
        if (assembly != null)
        {
            AddInLoadContext.Logger?.WriteComment($"The requested assembly '{requestedAssemblyName}' was loaded to the context '{Name}' from '{assembly.Location}'.");
        }
    }
}
