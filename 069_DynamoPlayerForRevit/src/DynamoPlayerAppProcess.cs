using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using DynamoPlayer;
using UIFrameworkServices;

namespace DynamoPlayerForRevit
{
    /// <summary>
    /// Describes one toolbar command: Revit command id, display title, short name used for the
    /// user-data folder, and samples location.
    /// </summary>
    internal class DynamoPlayerUICommand
    {
        public string Name;
        public string Title;
        public string ShortName;
        public string PathToSamples;

        /// <summary>
        /// If empty path, use PathToSamples instead
        /// </summary>
        public string PathToSamplesIniKey;
    }

    internal class DynamoPlayerAppProcess : PlayerAppProcess
    {

        internal static string GetAppPath(string rvtVersion)
        {
            var version = rvtVersion;
            var progFilePath = Environment.ExpandEnvironmentVariables("%ProgramW6432%");
            // The executable path depends only on the Revit version, for example version "2025"
            // gives "...\GARDENIAGenerativeDesign 2025\GenerativeDesignClient\GenerativeDesign.exe".
            return Path.Combine(progFilePath, "Autodesk", "GARDENIAGenerativeDesign " + version, "GenerativeDesignClient", "GenerativeDesign.exe");
        }

        public void StartPlaylistApp(StartParams startParams)
        {
            string strPlayerApp = GetAppPath(startParams.rvtVersion);

            if (!File.Exists(strPlayerApp))
            {
                DynamoPlayer.DynamoPlayerLogger.Default?.LogError("Dynamo Player location is not found");
                return;
            }

            // StartApp runs before the arguments are built, so Port must already be set by the
            // server before this method is called.
            StartApp();

            //here we have to structure user data for DP_Revit differently compared to DP_Civil3d because Revit disallows
            //having different user data folder for different Revits. The same user data folder gets used even if the user
            //specifies different folder using `--user-data-dir` arg. This is the Electron behavior and we can't do much about that.
            //With that behavior our only option was to select user data folder that contains the Revit version number. That way
            //dynamo player for Revit2022 and Revit2023 have separate config/preferences that don't clash.
            var appDataFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var dpUserDataPath = Path.Combine(appDataFolder, "dynamoplayer-8", startParams.rvtVersion, "User data");

            var strArgs = "--port=" + Port.ToString() + " ";
            strArgs += "--title=" + QuoteArgument(startParams.title) + " ";
            strArgs += "--docname=" + QuoteArgument(startParams.docname) + " ";
            strArgs += "--lang=" + startParams.lang + "-" + startParams.country + " ";
            strArgs += "--samples=" + QuoteArgument(startParams.samplesDir) + " ";
            strArgs += "--appMode=\"DynamoPlayer\" ";
            strArgs += "--versionNumber=" + startParams.rvtVersion;

            
            var samplesPath = Path.Combine(startParams.samplesDir, "Samples.zip");
            // Samples ship zipped; extraction happens once because the zip is deleted after
            // success, and on failure the zip stays so the next start retries.
            if (File.Exists(samplesPath))
            {
                try
                {
                    ZipFile.ExtractToDirectory(samplesPath, startParams.samplesDir, Encoding.UTF8);
                    File.Delete(samplesPath);
                }
                catch
                {
                    DynamoPlayer.DynamoPlayerLogger.Default?.LogError("sample extraction failed");
                }
            }

            // Create an individual Player User data dir for each player variant
            var userDataPath = Path.Combine(dpUserDataPath, startParams.shortName);            
            strArgs += " --user-data-dir=" + QuoteArgument(userDataPath);

            StartNewProcess(strPlayerApp, strArgs);
        }

        /// <summary>
        /// Applies Windows command-line quoting: backslashes before a quote are doubled and the
        /// quote escaped, and trailing backslashes are doubled so they do not escape the closing
        /// quote. For example a\"b becomes "a\\\"b".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            var escaped = Regex.Replace(value ?? string.Empty, @"(\\*)""", @"$1$1\""");
            escaped = Regex.Replace(escaped, @"(\\+)$", @"$1$1");
            return "\"" + escaped + "\"";
        }

        public struct StartParams
        {
            public string docname;
            public string rvtVersion;
            public string lang;
            public string country;
            public string title;
            public string samplesDir;
            public string shortName;
        }
    }
}
