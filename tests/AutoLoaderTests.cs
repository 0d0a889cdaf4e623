/*
 * Tests that the auto-loader add-in picks up add-in manifests and bundles that appear while the
 * host is running, and that it journals a manifest it cannot parse. Each test gets its own
 * temporary folder, which holds both add-ins locations and, for bundles, the config home. The
 * folder is deleted on dispose. Only the auto-loader is loaded at start, so anything else has to
 * arrive through its watcher. The host is then idled in a polling loop until a command binding or
 * a journal line shows that the watcher's work has landed.
 */
using System;
using System.Diagnostics;
using System.IO;
using Autodesk.Revit.UI;
using Host;
using Xunit;

namespace Tests
{
    public class AutoLoaderTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets a separate, uniquely
        /// named folder.
        /// </summary>
        private readonly string m_folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "autoloader-" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly StringWriter m_output = new StringWriter();

        public void Dispose() => Directory.Delete(m_folder, true);

        /// <summary>Starts the host with the auto-loader only, its add-ins folders in the test's own folder.</summary>
        private HostSession Start()
        {
            var session = new HostSession(m_output);
            session.Application.CurrentUserAddinsLocation = Directory.CreateDirectory(Path.Combine(m_folder, "user")).FullName;
            session.Application.AllUsersAddinsLocation = Directory.CreateDirectory(Path.Combine(m_folder, "all")).FullName;
            // Only the manifest whose file name is AutoLoader is loaded at start.
            session.LoadAddIns(HostSession.AddInsFolder, m => Path.GetFileNameWithoutExtension(m.File) == "AutoLoader");
            return session;
        }

        /// <summary>
        /// Rewrites the assembly path in the shipped manifest to an absolute one, so a copy written
        /// into another folder still points at the DLL in the add-ins folder.
        /// </summary>
        private static string ResetManifest() => File.ReadAllText(Path.Combine(HostSession.AddInsFolder, "ResetTitleBlockPositions.addin"))
            .Replace("<Assembly>ResetTitleBlockPositions.dll", "<Assembly>" + Path.Combine(HostSession.AddInsFolder, "ResetTitleBlockPositions.dll"));

        /// <summary>Lets the host idle until the condition holds, as the watcher's events arrive on their own thread.</summary>
        private static bool IdleUntil(HostSession session, Func<bool> condition)
        {
            // Polls every 50 ms for at most ten seconds. On timeout it returns false, so the
            // assertion fails and shows the journal text as its message.
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed < TimeSpan.FromSeconds(10))
            {
                // Idling before each check lets the host run any work the watcher has queued.
                session.Idle();
                if (condition())
                {
                    return true;
                }
                System.Threading.Thread.Sleep(50);
            }
            return false;
        }

        [Fact]
        public void AManifestDroppedWhileTheHostRunsIsLoaded()
        {
            using (var session = Start())
            {
                // Written after start, so only the running watcher can find it.
                File.WriteAllText(Path.Combine(session.Application.CurrentUserAddinsLocation, "Reset.addin"), ResetManifest());
                var command = RevitCommandId.LookupCommandId("ID_RESET_SHEET_TITLE_BLOCK_POSITIONS");
                Assert.True(IdleUntil(session, () => session.UIApplication.GetBinding(command) != null), m_output.ToString());
            }
            Assert.Contains("ResetTitleBlockPositions.ResetTitleBlockPositions started", m_output.ToString());
        }

        [Fact]
        public void ABundleInstalledWhileTheHostRunsIsLoaded()
        {
            // The current user's bundle folder is ApplicationPlugins in the user's application-data folder.
            var config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            // Environment variables are process-wide, so the old value is restored in finally even
            // if the test fails.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", m_folder);
            try
            {
                var bundle = Directory.CreateDirectory(Path.Combine(m_folder, "ApplicationPlugins", "Reset.bundle", "Contents")).Parent.FullName;
                // The bundle's manifest exists before start, but the bundle is not complete until
                // its package description is written below.
                File.WriteAllText(Path.Combine(bundle, "Contents", "Reset.addin"), ResetManifest());
                using (var session = Start())
                {
                    // Writing the package description while the host runs is what completes the
                    // bundle, so the watcher must be the one to load it.
                    File.WriteAllText(Path.Combine(bundle, "PackageContents.xml"),
                        "<ApplicationPackage><Components><ComponentEntry ModuleName=\"./Contents/Reset.addin\" /></Components></ApplicationPackage>");
                    var command = RevitCommandId.LookupCommandId("ID_RESET_SHEET_TITLE_BLOCK_POSITIONS");
                    Assert.True(IdleUntil(session, () => session.UIApplication.GetBinding(command) != null), m_output.ToString());
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            }
        }

        [Fact]
        public void AManifestThatCannotBeReadGoesToTheJournal()
        {
            using (var session = Start())
            {
                // Deliberately unclosed XML, so reading the manifest fails.
                File.WriteAllText(Path.Combine(session.Application.AllUsersAddinsLocation, "Broken.addin"), "<AddIns><AddIn>");
                Assert.True(IdleUntil(session, () => m_output.ToString().Contains("Can't load addin")), m_output.ToString());
            }
        }
    }
}
