/*
 * Checks two interop helpers used when running macros. The first is a scope that lets the runtime
 * load assemblies from a given folder only while the scope lasts; the second is a
 * synchronize-invoke object that never runs what it is given. WriteAssembly writes real but empty
 * assemblies to disk so that the resolve test has files to find.
 */
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using RevitAPIMacrosNextGen.Interop;
using RevitAPIMacrosNextGen.Interop.Private;
using Xunit;

namespace Tests
{
    public class RevitAPIMacrosNextGenTests
    {
        /// <summary>Writes an empty assembly of the given name into the folder, where the runtime does not look.</summary>
        private static void WriteAssembly(string folder, string name)
        {
            // AssemblyBuilderAccess.Save, together with a directory, lets the builder write the
            // assembly to that folder instead of keeping it only in memory.
            AssemblyBuilder builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Save, folder);
            builder.DefineDynamicModule(name, name + ".dll");
            builder.Save(name + ".dll");
        }

        [Fact]
        public void AssembliesResolveFromTheAddInFolderWhileTheScopeLasts()
        {
            string folder = Path.Combine(Path.GetTempPath(), "macros" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            WriteAssembly(folder, "MacroDependency");
            WriteAssembly(folder, "LaterDependency");
            using (new AssemblyResolveScope(folder))
            {
                Assert.Equal(Path.Combine(folder, "MacroDependency.dll"), Assembly.Load("MacroDependency").Location);
                Assert.Throws<FileNotFoundException>(() => Assembly.Load("NotInTheFolder"));
            }
            // MacroDependency would still load here because a loaded assembly stays in the domain,
            // so this step uses a name first requested after the scope ends; its failure shows the
            // folder is no longer searched.
            Assert.Throws<FileNotFoundException>(() => Assembly.Load("LaterDependency"));
        }

        [Fact]
        public void TheDummyInvokerNeverRunsTheDelegate()
        {
            var invoker = new dummySynchronizeInvoke();
            bool ran = false;
            Action run = () => ran = true;
            Assert.False(invoker.InvokeRequired);
            // Neither call runs the delegate, and both return null.
            Assert.Null(invoker.Invoke(run, null));
            Assert.Null(invoker.BeginInvoke(run, null));
            Assert.False(ran);
        }
    }
}
