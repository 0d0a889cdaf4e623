/*
 * Exercises the assembly conflict checker against assemblies this .NET 8 runtime has actually
 * loaded, the mapping from loaded assemblies to their add-in's checker, and the monitor-based
 * Lock. Loader supplies an add-in folder holding the host program and its Newtonsoft.Json
 * dependency.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading;
using APIInterop;
using Xunit;

namespace Tests
{
    public class APIInteropTests
    {
        [Fact]
        public void VersionConflictsListEachReferenceWhoseLoadedVersionDiffers()
        {
            // xunit.core is built against the 4.0 contracts, and this runtime has loaded newer ones.
            string olderBuild = typeof(FactAttribute).Assembly.Location;
            // Version of System.Runtime actually loaded, which the report must quote.
            Version loadedRuntime = Assembly.Load("System.Runtime").GetName().Version;
            // The report is newline-separated, and its first line names the checked file.
            string[] lines = AssemblyConflictsChecker.CheckVersionConflicts(olderBuild).Split('\n');
            Assert.Equal(": Assembly version conflict in some references in xunit.core.dll assembly", lines[0]);
            // One line per reference whose built version differs from the loaded one.
            Assert.Contains($"Addin's module System.Runtime of version 4.0.0.0 conflicts with same preloaded module of version {loadedRuntime}", lines);
            // A net48 add-in's references match what is loaded; an assembly not loaded has nothing to report.
            string folder = Loader.AddInFolder("Host.exe", "Newtonsoft.Json.dll");
            Assert.Equal("", AssemblyConflictsChecker.CheckVersionConflicts(Loader.Load(folder, "Host.exe", "checked").Location));
            Assert.Equal("", AssemblyConflictsChecker.CheckVersionConflicts("NotLoaded"));
        }

        [Fact]
        public void AnAssemblyLoadedForAnAddInAnswersWithTheAddInsChecker()
        {
            string folder = Loader.AddInFolder("Host.exe", "Newtonsoft.Json.dll");
            Assembly addIn = Loader.Load(folder, "Host.exe", "checked");
            // Checker created for the host add-in and its vendor.
            AssemblyConflictsChecker root = AssemblyConflictsChecker.CreateInstance("Host", "Vendor");
            // Asked by the add-in's file location, the existing checker is returned and the new
            // vendor is ignored.
            Assert.Same(root, AssemblyConflictsChecker.CreateInstance(addIn.Location, "Other vendor"));
            // An assembly that is not loaded gets no checker.
            Assert.Null(AssemblyConflictsChecker.CreateInstance("NotLoaded", "Vendor"));
            // The load handler is attached only around the dependency load and detached in
            // finally, so later loads in other tests are not tracked.
            AssemblyConflictsChecker.LoadEventHandler();
            try
            {
                // Loads the dependency into a separate load context while the handler listens.
                new AssemblyLoadContext("dependency").LoadFromAssemblyPath(Path.Combine(folder, "Newtonsoft.Json.dll"));
            }
            finally
            {
                AssemblyConflictsChecker.UnLoadEventHandler();
            }
            AssemblyConflictsChecker dependency = AssemblyConflictsChecker.CreateInstance("Newtonsoft.Json", "Newtonsoft");
            // The dependency resolves to the host's checker and keeps the host's name and vendor,
            // not the ones passed now.
            Assert.Same(root, dependency);
            Assert.Equal("Host", dependency.AssemblyName);
            Assert.Equal("Vendor", dependency.Vendor);
        }

        [Fact]
        public void ALockHoldsItsObjectUntilDisposed()
        {
            var guarded = new object();
            using (new Lock(guarded))
            {
                // The owning thread sees the object as locked.
                Assert.True(Lock.IsAlreadyLockedByThread(guarded));
                bool takenElsewhere = true;
                // Another thread's TryEnter fails while this thread holds the monitor.
                var other = new Thread(() => takenElsewhere = Monitor.TryEnter(guarded));
                other.Start();
                other.Join();
                Assert.False(takenElsewhere);
            }
            // Disposing the Lock releases the monitor.
            Assert.False(Lock.IsAlreadyLockedByThread(guarded));
        }
    }
}
