/*
 * Tests a loader that puts an add-in assembly into a named AssemblyLoadContext and resolves its
 * managed and native dependencies. The static Loader helper copies chosen build outputs into a
 * fresh temporary folder, loads through AddInLoadContext.LoadAddInAssembly with one shared logger,
 * finds contexts by name and captures console text. The tests cover how context names are
 * normalised and reused, which copy of a dependency wins, how failures are reported, which logger
 * is kept, and how AssemblyName.Matches compares names. Contexts are never removed, so each test
 * uses a context name that no other test uses.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using AddInLoader;
using APIInterop;
using Xunit;

// The loader's logger and contexts live for the whole process, and the tests read the console.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>The host's side of loading: its logger bridge, and add-in folders copied from the build output.</summary>
    internal static class Loader
    {
        /// <summary>
        /// Add-in files are copied from the folder one level above the test binaries.
        /// </summary>
        public static readonly string OutDir = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, ".."));
        /// <summary>
        /// Every load made through this helper passes this same instance, so the loader's first
        /// logger is this bridge unless a test passes its own first.
        /// </summary>
        public static readonly AddInLoaderLogger Logger = new AddInLoaderLogger();

        public static string AddInFolder(params string[] files)
        {
            // A new folder on each call gives each add-in its own location. When the context name
            // is blank, this folder path becomes the context's name.
            string folder = Directory.CreateTempSubdirectory("addin").FullName;
            foreach (string file in files)
            {
                // The same file name is used at both ends. File.Copy throws if the file is not in
                // OutDir.
                File.Copy(Path.Combine(OutDir, file), Path.Combine(folder, file));
            }
            return folder;
        }

        public static Assembly Load(string folder, string file, string context) => AddInLoadContext.LoadAddInAssembly(Path.Combine(folder, file), context, Logger);

        /// <summary>
        /// Single throws when no context, or more than one, has the name, which is why the tests
        /// never reuse a name.
        /// </summary>
        public static AssemblyLoadContext Context(string name) => AssemblyLoadContext.All.Single(context => context.Name == name);

        /// <summary>Runs the action and returns what it wrote to the console's output and error streams.</summary>
        public static (string output, string error) Console(Action action)
        {
            // The original writers are kept so that the finally block can restore them even when
            // the action throws, for example on a failed assertion.
            TextWriter output = System.Console.Out, error = System.Console.Error;
            var outText = new StringWriter();
            var errorText = new StringWriter();
            System.Console.SetOut(outText);
            System.Console.SetError(errorText);
            try
            {
                action();
            }
            finally
            {
                System.Console.SetOut(output);
                System.Console.SetError(error);
            }
            // The StringWriters still hold their text after the console has been switched back.
            return (outText.ToString(), errorText.ToString());
        }
    }

    public class AddInLoaderTests
    {
        [Fact]
        public void AnAddInLoadsIntoItsNamedContextWithTheDependenciesBesideIt()
        {
            // HostApi.dll is copied beside the add-in so that the add-in's context can resolve it
            // from that folder.
            string folder = Loader.AddInFolder("ResetTitleBlockPositions.dll", "HostApi.dll");
            Assembly addIn = null;
            var (output, _) = Loader.Console(() =>
            {
                // The name " tools " becomes the context "TOOLS". GetTypes makes HostApi load
                // while the console is captured, so the loader's message appears in the output.
                addIn = Loader.Load(folder, "ResetTitleBlockPositions.dll", " tools ");
                addIn.GetTypes();
            });
            AssemblyLoadContext context = AssemblyLoadContext.GetLoadContext(addIn);
            Assert.IsType<AddInLoadContext>(context);
            Assert.Equal("TOOLS", context.Name);
            Assembly hostApi = context.Assemblies.Single(a => a.GetName().Name == "HostApi");
            // The location shows that HostApi came from the add-in's folder, not from the build
            // output.
            Assert.Equal(Path.Combine(folder, "HostApi.dll"), hostApi.Location);
            Assert.Contains($"'HostApi, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null' was loaded to the context 'TOOLS' from '{folder}/HostApi.dll'", output);
            // A second name that differs only in case and spaces joins the same context.
            Assert.Same(context, AssemblyLoadContext.GetLoadContext(Loader.Load(folder, "ResetTitleBlockPositions.dll", "Tools")));
        }

        [Fact]
        public void AnAssemblyOfTheSameVersionIsSharedByEveryContext()
        {
            string first = Loader.AddInFolder("RevitAPIMacrosNextGen.dll");
            string second = Loader.AddInFolder("RevitAPIMacrosNextGen.dll");
            // A blank context name gives each add-in folder a context of its own.
            Assembly loaded = Loader.Load(first, "RevitAPIMacrosNextGen.dll", " ");
            // The second folder holds its own copy, yet the same Assembly object is returned. An
            // empty name and a blank name are both treated as blank.
            Assert.Same(loaded, Loader.Load(second, "RevitAPIMacrosNextGen.dll", ""));
            // Each blank-name load created a context named after its folder path.
            Assert.Contains(AssemblyLoadContext.All, context => context.Name == first);
            Assert.Contains(AssemblyLoadContext.All, context => context.Name == second);
        }

        [Fact]
        public void TheLoaderFolderWinsOverTheAddInsOwnCopy()
        {
            // The add-in's folder carries its own copy of the core assembly, but the copy beside
            // the test binaries is the one resolved.
            string folder = Loader.AddInFolder("RevitAPIMacrosNextGen.dll", "Autodesk.Revit.CoreAssembly.dll");
            Loader.Load(folder, "RevitAPIMacrosNextGen.dll", "core");
            Assembly core = Loader.Context("CORE").LoadFromAssemblyName(new AssemblyName("Autodesk.Revit.CoreAssembly"));
            Assert.Equal(Path.Combine(AppContext.BaseDirectory, "Autodesk.Revit.CoreAssembly.dll"), core.Location);
        }

        [Fact]
        public void AnUnreadableDependencyIsReportedAndNotLoaded()
        {
            string folder = Loader.AddInFolder("RevitAPIMacrosNextGen.dll");
            // The file has an assembly's name but holds text, so it is found and then fails to be
            // read.
            File.WriteAllText(Path.Combine(folder, "Broken.dll"), "not an assembly");
            Loader.Load(folder, "RevitAPIMacrosNextGen.dll", "broken");
            // The failed read reaches the caller as FileNotFoundException. The report goes only to
            // the error stream.
            var (output, error) = Loader.Console(() =>
                Assert.Throws<FileNotFoundException>(() => Loader.Context("BROKEN").LoadFromAssemblyName(new AssemblyName("Broken"))));
            Assert.Contains("failed to process requested assembly Broken, Culture=neutral, PublicKeyToken=null. Bad IL format.", error);
            Assert.Equal("", output);
        }

        [Fact]
        public void NativeLibrariesResolveFromTheAddInFolder()
        {
            string folder = Loader.AddInFolder("RevitAPIMacrosNextGen.dll");
            // A native library from the runtime directory is copied under a new file name, so the
            // bare name "addinnative" can only resolve to this copy in the add-in folder.
            File.Copy(Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), "libSystem.Native.so"), Path.Combine(folder, "libaddinnative.so"));
            Loader.Load(folder, "RevitAPIMacrosNextGen.dll", "native");
            // The runtime's own entry for a DllImport of an assembly in the context.
            MethodInfo loadUnmanaged = typeof(AssemblyLoadContext).GetMethod("LoadUnmanagedDll", BindingFlags.NonPublic | BindingFlags.Instance);
            // LoadUnmanagedDll is protected, so it is called through reflection. A non-zero handle
            // means the library was found; zero, as for "missingnative", means it was not.
            Assert.NotEqual(IntPtr.Zero, (IntPtr)loadUnmanaged.Invoke(Loader.Context("NATIVE"), new object[] { "addinnative" }));
            Assert.Equal(IntPtr.Zero, (IntPtr)loadUnmanaged.Invoke(Loader.Context("NATIVE"), new object[] { "missingnative" }));
        }

        /// <summary>
        /// Every message is appended to one string, so any message at all leaves Messages
        /// non-empty.
        /// </summary>
        private class RecordingLogger : ILogger
        {
            public string Messages = "";
            public void WriteComment(string message) => Messages += message;
            public void ReportError(string errorMessage) => Messages += errorMessage;
        }

        [Fact]
        public void OnlyTheFirstLoggerGivenIsKept()
        {
            // This load makes sure a logger has already been given before `later` is passed in.
            Loader.Load(Loader.AddInFolder("RevitAPIMacrosNextGen.dll"), "RevitAPIMacrosNextGen.dll", "");
            var later = new RecordingLogger();
            string folder = Loader.AddInFolder("RevitAPIMacrosNextGen.dll");
            File.WriteAllText(Path.Combine(folder, "Broken.dll"), "not an assembly");
            AddInLoadContext.LoadAddInAssembly(Path.Combine(folder, "RevitAPIMacrosNextGen.dll"), "logged", later);
            var (_, error) = Loader.Console(() =>
                Assert.Throws<FileNotFoundException>(() => Loader.Context("LOGGED").LoadFromAssemblyName(new AssemblyName("Broken"))));
            Assert.Contains("failed to process requested assembly Broken", error);
            // The error still reaches the console through the first logger, while `later` records
            // nothing.
            Assert.Equal("", later.Messages);
        }

        [Fact]
        public void AssemblyNamesMatchOnNameWithoutCaseThenVersionAndCulture()
        {
            var requested = new AssemblyName("HostApi, Version=1.0.0.0, Culture=neutral");
            // Names are compared without regard to case.
            Assert.True(requested.Matches(new AssemblyName("hostapi, Version=1.0.0.0, Culture=neutral")));
            Assert.False(requested.Matches(new AssemblyName("HostApi, Version=2.0.0.0, Culture=neutral")));
            // When compareVersions is false, a different version still matches.
            Assert.True(requested.Matches(new AssemblyName("HostApi, Version=2.0.0.0, Culture=neutral"), compareVersions: false));
            // A request without a version takes any version; a neutral request takes no satellite.
            Assert.True(new AssemblyName("HostApi").Matches(new AssemblyName("HostApi, Version=2.0.0.0")));
            Assert.False(requested.Matches(new AssemblyName("HostApi, Version=1.0.0.0, Culture=de")));
            // The whole name must match; a longer name that shares the prefix does not.
            Assert.False(requested.Matches(new AssemblyName("HostApiX, Version=1.0.0.0, Culture=neutral")));
        }
    }
}
