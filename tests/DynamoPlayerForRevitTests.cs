/*
 * Runs the script player add-in inside a test host. The constructor points the ProgramW6432
 * variable and the engine's user data directory at a fresh temp folder per test, and Dispose
 * restores both and drops the samples-path ini entry. InstallPlayer copies the player program into
 * the folder the add-in searches, PlayerLog deletes the player's log, and WaitForLog idles the
 * host until the player writes it again. Tests check that the playlist commands start the player
 * and run sample graphs, that zipped samples are unpacked, that no command is bound without the
 * player, and that a saved-as name reaches the player.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using Autodesk.Revit.ApplicationServices;
using Host;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>The script player add-in (part 069) with the engine's host application and the player program (stand-ins).</summary>
    public class DynamoPlayerForRevitTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder. Format "N"
        /// gives the GUID without hyphens.
        /// </summary>
        private readonly string m_folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"))).FullName;
        /// <summary>
        /// The engine's directory is a shared static, so the original is kept here for Dispose to
        /// put back.
        /// </summary>
        private readonly string m_engineFolder = Dynamo.Core.PathManager.UserDataDirectory;

        public DynamoPlayerForRevitTests()
        {
            // A process-wide variable. InstallPlayer and the add-in both read the programs root
            // from it, so both resolve to the temp folder.
            Environment.SetEnvironmentVariable("ProgramW6432", Path.Combine(m_folder, "programs"));
            Dynamo.Core.PathManager.UserDataDirectory = Path.Combine(m_folder, "engine");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("ProgramW6432", null);
            Dynamo.Core.PathManager.UserDataDirectory = m_engineFolder;
            // Removes the samples path that PlaylistStartsThePlayerWhoseGraphsTheHostRunsWhenIdle
            // sets, so it does not carry into later tests.
            Application.IniStrings.Remove(("DynamoPlayer", "DefaultSamplesPath"));
        }

        /// <summary>Installs the player program stand-in where the add-ins look for it.</summary>
        internal static void InstallPlayer()
        {
            // Reads ProgramW6432 as the constructor set it, so this static helper finds the temp
            // programs folder only while a test instance is alive.
            var folder = Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("ProgramW6432"), "Autodesk",
                "GARDENIAGenerativeDesign 2025", "GenerativeDesignClient")).FullName;
            foreach (var file in new[] { "GenerativeDesign.exe", "Newtonsoft.Json.dll" })
            {
                // Overwrite is true so that calling this again on a folder that already holds the
                // files does not throw.
                File.Copy(Path.Combine(HostSession.AddInsFolder, file), Path.Combine(folder, file), true);
            }
        }

        /// <summary>The player's log in its user data folder; deleted first, so a run writes it anew.</summary>
        internal static string PlayerLog(string shortName)
        {
            // The path is fixed under local application data; shortName picks the folder for each
            // command's player, for example "dplayer" or "dplayersteel". Deleting the file first
            // (File.Delete does nothing when it is absent) keeps WaitForLog from finding a log
            // left by an earlier run.
            var log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "dynamoplayer-8", "2025", "User data", shortName, "player.log");
            File.Delete(log);
            return log;
        }

        /// <summary>The host stays idle until the player has written its log.</summary>
        internal static string[] WaitForLog(HostSession session, string log)
        {
            // Polls for up to 60 seconds, idling the host every 50 ms so its idle handler can run
            // the graphs the player sends. The extra 200 ms after the file appears gives the
            // player time to finish writing lines; if the log never appears, ReadAllLines throws.
            var clock = Stopwatch.StartNew();
            while (!File.Exists(log) && clock.Elapsed < TimeSpan.FromSeconds(60))
            {
                session.Idle();
                Thread.Sleep(50);
            }
            Thread.Sleep(200);
            return File.ReadAllLines(log);
        }

        /// <summary>
        /// A slider whose InputValue is the spacing, wired from "out" to "in" into a watch node.
        /// The graph's output is the watch, whose view name "Spacing used" is what the player log
        /// shows, so Graph(2.4) logs "Spacing used = 2.4".
        /// </summary>
        private static string Graph(double spacing) => new JObject
        {
            ["Uuid"] = Guid.NewGuid().ToString(), ["Name"] = "Spacing",
            ["Nodes"] = new JArray(
                new JObject { ["ConcreteType"] = "CoreNodeModels.Input.DoubleSlider, CoreNodeModels", ["Id"] = "a1b2c3d4e5f60718293a4b5c6d7e8f90",
                    ["InputValue"] = spacing, ["Outputs"] = new JArray(new JObject { ["Id"] = "out" }) },
                new JObject { ["ConcreteType"] = "CoreNodeModels.Watch, CoreNodeModels", ["Id"] = "0f9e8d7c6b5a49382716f5e4d3c2b1a0",
                    ["Inputs"] = new JArray(new JObject { ["Id"] = "in" }) }),
            ["Connectors"] = new JArray(new JObject { ["Start"] = "out", ["End"] = "in" }),
            ["Outputs"] = new JArray(new JObject { ["Id"] = "0f9e8d7c6b5a49382716f5e4d3c2b1a0" }),
            ["View"] = new JObject { ["NodeViews"] = new JArray(new JObject { ["Id"] = "0f9e8d7c6b5a49382716f5e4d3c2b1a0", ["Name"] = "Spacing used" }) },
        }.ToString();

        [Fact]
        public void PlaylistStartsThePlayerWhoseGraphsTheHostRunsWhenIdle()
        {
            InstallPlayer();
            var samples = Directory.CreateDirectory(Path.Combine(m_folder, "samples")).FullName;
            File.WriteAllText(Path.Combine(samples, "Spacing.dyn"), Graph(2.4));
            // The player reads its samples folder from this ini entry, and the first log line
            // echoes it.
            Application.IniStrings[("DynamoPlayer", "DefaultSamplesPath")] = samples;
            var log = PlayerLog("dplayer");
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "Dynamo", "DynamoPlayerForRevit"))
            {
                session.Open(TestHost.Model());
                Assert.Equal("executed", session.Run("ID_PLAYLIST_DYNAMO"));
                // One player at a time: the buttons stay disabled while it runs.
                Assert.Equal("disabled", session.Run("ID_ANALYTICAL_AUTOMATION_PLAYLIST_DYNAMO"));
                var lines = WaitForLog(session, log);
                // The opened model has no path, so the player reports the document as "{Unsaved}".
                Assert.StartsWith("DynamoPlayer started for {Unsaved}, language en-US, samples " + samples, lines[0]);
                Assert.Equal("ran Spacing.dyn: completed; Spacing used = 2.4", lines[1]);
            }
            Assert.Contains("binds command ID_STEEL_PLAYLIST_DYNAMO", output.ToString());
        }

        [Fact]
        public void ZippedSamplesAreUnpackedOnceBeforeThePlayerStarts()
        {
            InstallPlayer();
            // The steel command looks for its samples in this subfolder of the engine's user data
            // directory.
            var samples = Directory.CreateDirectory(Path.Combine(Dynamo.Core.PathManager.UserDataDirectory, "samples", @"Revit\SteelConnections")).FullName;
            var zip = Path.Combine(samples, "Samples.zip");
            // The using blocks dispose the writer and then the archive, so the zip is complete on
            // disk before the add-in opens it.
            using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            using (var writer = new StreamWriter(archive.CreateEntry("Plates.dyn").Open()))
            {
                writer.Write(Graph(0.75));
            }
            var log = PlayerLog("dplayersteel");
            using (var session = TestHost.Start(new StringWriter(), "Dynamo", "DynamoPlayerForRevit"))
            {
                session.Open(TestHost.Model());
                Assert.Equal("executed", session.Run("ID_STEEL_PLAYLIST_DYNAMO"));
                Assert.Equal("ran Plates.dyn: completed; Spacing used = 0.75", WaitForLog(session, log)[1]);
            }
            // The zip is gone once unpacked, so a later run finds nothing to unpack again; the
            // graph it held stays beside it.
            Assert.False(File.Exists(zip));
            Assert.True(File.Exists(Path.Combine(samples, "Plates.dyn")));
        }

        [Fact]
        public void WithoutThePlayerProgramNoCommandIsBound()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "Dynamo", "DynamoPlayerForRevit"))
            {
                session.Open(TestHost.Model());
                // InstallPlayer is not called here, so the add-in starts successfully but binds no
                // command, and the host treats the command as unknown.
                Assert.Equal("unknown job", session.Run("ID_PLAYLIST_DYNAMO"));
            }
            Assert.Contains("DynamoPlayerForRevit.DynamoPlayerApplication started, Succeeded", output.ToString());
            Assert.DoesNotContain("binds command", output.ToString());
        }

        [Fact]
        public void ThePlayerIsToldTheNameADocumentIsSavedAs()
        {
            InstallPlayer();
            using (var session = TestHost.Start(new StringWriter(), "Dynamo", "DynamoPlayerForRevit"))
            {
                var document = session.Open(TestHost.Model()).Document;
                // The new path is set before the SavedAs event is raised, and the player's host
                // gets only the file name, "Tower.rvt".
                document.PathName = Path.Combine(m_folder, "Tower.rvt");
                session.Application.RaiseDocumentSavedAs(document);
                Assert.Equal("Tower.rvt", DynamoPlayer.PlayerServer.Stored.Last().PlayerHost.DocumentName);
            }
        }
    }
}
