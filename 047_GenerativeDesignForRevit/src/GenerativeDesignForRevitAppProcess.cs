/*
 * Launches the external Generative Design client as a separate process, with a command line built
 * from host settings and derived folder paths. The owner sets AppPath, SamplesPath and CreateStudy
 * before each call to StartPlaylistApp. A missing executable stops the launch, while missing
 * samples are only logged. A running instance makes it show a dialog and stop. Otherwise it
 * resolves and caches the worker path, builds the arguments, calls StartApp and spawns the
 * process.
 */
using System;
using System.IO;
using System.Reflection;
using DynamoPlayer;
using DynamoPlayerForRevit;
using Autodesk.Revit.UI;

namespace GenerativeDesignForRevit
{
    // Class for managing the Generative Design application process for Revit
    internal class GenerativeDesignForRevitAppProcess : PlayerAppProcess
    {
        /// <summary>
        /// Last folder of --user-data-dir, so the client's data sits in its own subfolder of the
        /// per-version user data folder.
        /// </summary>
        private readonly string gdshortname = "dplayergd";

        /// <summary>
        /// Read on every launch to pick --startMode: true gives "createStudy", false gives
        /// "exploreResults".
        /// </summary>
        internal bool CreateStudy = false;
        internal string AppPath { get; set; }
        internal string SamplesPath { get; set; }
        /// <summary>
        /// Empty until the first launch, which derives it from this assembly's location; later
        /// launches reuse it.
        /// </summary>
        private string DynamoWorkerPath { get; set; }

        protected override string AppProcessName() => "GenerativeDesign";
        protected override bool MultipleInstancesAllowed() => false;

        internal void StartPlaylistApp(string docname, string lang, string country, string versionNumber, string adpSessionId, string versionBuild, string hostProductName)
        {
            if (!File.Exists(AppPath))
            {
                DynamoPlayerLogger.Default?.LogError(@"Generative Design app not found at : " + AppPath);
                return;
            }

            // Only logged: the launch goes on and --samples still receives the missing path.
            if (!File.Exists(SamplesPath))
            {
                DynamoPlayerLogger.Default?.LogError(@"Generative Design samples not found at : " + SamplesPath);
            }

            // Produces the quoted token appMode="GenerativeDesign", which is passed to the
            // restriction check.
            string hostAppNameQuoted = @"appMode=""" + AppProcessName() + @"""";
            if (!TestForMultipleInstancesRestriction(hostAppNameQuoted))
            {
                var dlg = new TaskDialog(Resources.ResourceMain.GenerativeDesignForRevitWindowTitle)
                {
                    MainIcon = TaskDialogIcon.TaskDialogIconInformation,
                    TitleAutoPrefix = false, // required to get the application name in the title bar
                    MainContent = Resources.ResourceMain.GenerativeDesignForRevitMultipleInstances
                };

                dlg.Show();
                return;
            }

            // Same value as versionNumber, so --version and --versionNumber always match.
            var version = versionNumber;

            if (string.IsNullOrEmpty(DynamoWorkerPath))
            {
                var assemblyDir = Assembly.GetExecutingAssembly().Location;
                var uri = new UriBuilder(assemblyDir);
                // UriBuilder plus UnescapeDataString turns the location into a plain path with
                // escapes such as %20 decoded. With the assembly in C:\A\Addins\GD, the worker
                // becomes C:\A\Addins\DynamoForRevit\DynamoWPFCLI.exe.
                var asm = Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
                DynamoWorkerPath = Path.Combine(Path.GetDirectoryName(asm), "DynamoForRevit", "DynamoWPFCLI.exe");
            }

            var pf64 = Environment.ExpandEnvironmentVariables(@"%ProgramData%");  // NOT Environment BUG 12636
            // For versionNumber "2024" this is %ProgramData%\Autodesk\RVT 2024\Dynamo.
            var dynamoPackagesPath = Path.Combine(pf64, "Autodesk", $"RVT {versionNumber}", "Dynamo");

            // Path and name values are wrapped in quotes. Port, versionNumber, versionBuild and
            // hostProductName are not, so a space in them would split the argument.
            string cmdLine = @"--port=" + Port;  // playerserver port
            cmdLine += @" --appMode=""GenerativeDesign""";
            cmdLine += @" --docname=""" + docname + @"""";  
            cmdLine += @" --entryPoint=""Revit""";  // Revit vs Forge
            cmdLine += @" --startMode=" + (CreateStudy ? @"""createStudy""" : @"""exploreResults""");
            // Language "en" and country "US" give --lang="en-US".
            cmdLine += $@" --lang=""{lang}-{country}""";
            cmdLine += @" --versionNumber=" + versionNumber;
            cmdLine += @" --versionBuild=" + versionBuild;
            cmdLine += @" --hostProductName=" + hostProductName;
            cmdLine += @" --samples=""" + SamplesPath + @"""";
            cmdLine += @" --version=""" + version + @"""";
            cmdLine += @" --dynamoWorkerPath=""" + DynamoWorkerPath + @"""";
            cmdLine += @" --dynamoPackagesPath=""" + dynamoPackagesPath + @"""";  

            // The session argument is left out entirely when no id is available.
            if (!string.IsNullOrEmpty(adpSessionId))
            {
                cmdLine += @" --hostSessionId=" + adpSessionId;
            }

            var appdata = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // For "2024" the final argument is <LocalAppData>\dynamoplayer-8\2024\User
            // data\dplayergd.
            var userData = Path.Combine(appdata, "dynamoplayer-8", versionNumber, "User data");
            cmdLine += @" --user-data-dir=""" + Path.Combine(userData, gdshortname) + @"""";

            StartApp();
            PlayerAppProcess.StartNewProcess(AppPath, cmdLine); // spawns a PROCESS... hence module-level pipe name (not distinguished by revit view)
        }
    }
}
