/*
 * Locates Dynamo sample graphs on disk and serves one as the graph to run. GetSamplesDirectory
 * picks the folder, preparing it from a zipped package when the process is not a full install.
 * GetScriptPath scans that folder's files for one whose Uuid line holds the script id and whose Id
 * line holds the input node id. The class also shows the two error dialogs the commands use, and
 * targets or loads its graph by file path, doing nothing when the file is gone.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
using System.IO.Compression;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DynamoPlayer;
using DynamoPlayerForRevit;
using System.Text.RegularExpressions;
using System.Diagnostics;

namespace Autodesk.AnalyticalAutomationTools
{
    class PathDynamoScriptInput : DynamoScriptInput
    {
        public PathDynamoScriptInput(string scriptPath, ICollection<ElementId> ids, Guid inputNodeId, Dictionary<DynamoNodeType, object> paramValues = null) : base(inputNodeId, ids, paramValues)
        {
            ScriptPath = scriptPath;
        }
        public string ScriptPath { get; } = string.Empty;

        public override GraphTarget GetGraphTarget()
        {
            if (File.Exists(ScriptPath))
                return new PathGraphTarget { Path = ScriptPath, ForceReopen = true };
            return null;
        }

        public override void LoadScript(Document doc)
        {
            if (File.Exists(ScriptPath))
                DynamoScriptPlayer.Instance.OpenFileFromPath(doc, ScriptPath, true);
        }

        /// <summary>
        /// Relative folder appended under the samples directory outside journal playback; journal
        /// playback appends Script instead.
        /// </summary>
        private const string AutomationPath = "Revit\\AnalyticalAutomation";
        private const string AutomationPackage = "analytical-automation-pkg";
        private const string Samples = "samples";
        private const string Script = "Script";

        public static string GetSamplesDirectory(UIApplication uiApp)
        {
            string searchDir = string.Empty;

            // During journal playback the current working directory is the base, and no package
            // lookup or extraction happens.
            if (uiApp.Application.IsJournalPlaying())
            {
                searchDir = Directory.GetCurrentDirectory();
            }
            else
            {
                var doc = uiApp?.ActiveUIDocument?.Document;
                searchDir = DynamoScriptPlayer.Instance.GetSamplesDirectory(doc);

                // The package's own samples folder is prepared and used only when Identity.ini is
                // absent next to the running executable.
                if (!IsRealInstall())
                {
                    var nodeDir = DynamoScriptPlayer.Instance.GetNodeDirectories(doc);
                    // Takes the first Dynamo node directory whose path contains the package name.
                    var autoDir = nodeDir.Where(x => x.Contains(AutomationPackage)).FirstOrDefault();
                    if(!string.IsNullOrEmpty(autoDir))
                    {
                        // Trims the path to end at the package folder, e.g.
                        // "C:\p\analytical-automation-pkg\bin" becomes "C:\p\" and then
                        // "C:\p\analytical-automation-pkg".
                        autoDir = autoDir.Substring(0, autoDir.IndexOf(AutomationPackage));
                        autoDir = Path.Combine(autoDir, AutomationPackage);

                        var zipSamplesPath = Path.Combine(autoDir, "samples.zip");
                        var installSampleDir = Path.Combine(autoDir, Samples);

                        if (File.Exists(zipSamplesPath))
                        {
                            try
                            {
                                using (var archive = ZipFile.Open(zipSamplesPath, ZipArchiveMode.Read, Encoding.UTF8))
                                {
                                    // Entries with an empty Name are directory entries and are
                                    // skipped; each file's folder is created first and any
                                    // existing copy is overwritten.
                                    foreach (var entry in archive.Entries.Where(e => e.Name.Length > 0))
                                    {
                                        var target = Path.Combine(installSampleDir, entry.FullName);
                                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                                        entry.ExtractToFile(target, true);
                                    }
                                }
                                // The zip is deleted only after a full extraction, so later calls
                                // find no archive and use the extracted folder directly.
                                File.Delete(zipSamplesPath);
                            }
                            catch
                            {
                                // On failure the Dynamo samples directory is returned as is,
                                // without the relative folder appended below.
                                DynamoPlayerLogger.Default?.LogError($"{zipSamplesPath} extraction failed");
                                return searchDir;
                            }
                        }

                        if (Directory.Exists(installSampleDir))
                        {
                            // Defaults used if the conversion leaves them unchanged; with them the
                            // folder is samples\en-ENU.
                            var revitLangCode = "en";
                            var revitCountryCode = "ENU";
                            DynamoPlayerForRevit.RevitPlayerUtils.ConvertRevitLanguageToISOcodes(Application.s_uiControlledApplication, ref revitLangCode, ref revitCountryCode);
                            searchDir = Path.Combine(installSampleDir, $"{revitLangCode}-{revitCountryCode}");
                        }
                    }
                }
            }

            // The relative folder is appended only when the base exists; otherwise the missing
            // base is returned, and GetScriptPath logs it and returns empty.
            if (Directory.Exists(searchDir))
                searchDir = Path.Combine(searchDir, uiApp.Application.IsJournalPlaying() ? Script : AutomationPath);

            return searchDir;
        }

        public static string GetScriptPath(UIApplication uiApp, Guid scriptId, Guid inputNodeId)
        {
            // A null application or an empty id short-circuits to an empty string, which the
            // callers' File.Exists check rejects.
            if (uiApp == null || scriptId == Guid.Empty || inputNodeId == Guid.Empty)
                return string.Empty;

            var samplesDir = GetSamplesDirectory(uiApp);
            if (!Directory.Exists(samplesDir))
            {
                DynamoPlayerLogger.Default?.LogError($"Did not find samples directory: {samplesDir}");
                return string.Empty;
            }

            string scriptPath = string.Empty;
            bool scriptIdInit = false;

            // The script id is matched in hyphenated form and the node id in unhyphenated form,
            // each as a whole word and ignoring case.
            var scriptRegexStr = @"\b" + Regex.Escape(scriptId.ToString("D", CultureInfo.InvariantCulture)) + @"\b";
            var nodeRegexStr = @"\b" + Regex.Escape(inputNodeId.ToString("N", CultureInfo.InvariantCulture)) + @"\b";
            try
            {
                // Search through all files in the samples and find the one with the correct guid and structural node.
                string[] fileNames = Directory.GetFiles(samplesDir);
                // Each file is read line by line; scanning goes on into later files after a match,
                // and those files can still change the result.
                foreach (string fileName in fileNames)
                {
                    using (var reader = new StreamReader(fileName))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            // The first Uuid line decides a file: without the script id, the rest
                            // of that file is skipped.
                            if (line.Contains("\"Uuid\":"))
                            {
                                var scriptMatches = Regex.Matches(line, scriptRegexStr, RegexOptions.IgnoreCase);
                                if (scriptMatches.Count <= 0)
                                {
                                    break;
                                }
                                else if (scriptIdInit)
                                {
                                    // A second Uuid line carrying the script id, in the same file
                                    // or a later one, makes the whole search return an empty
                                    // string.
                                    return "";
                                }
                                else
                                {
                                    scriptIdInit = true;
                                }
                            }
                            else if (line.Contains("\"Id\":"))
                            {
                                // An Id line matching the input node id selects this file and
                                // stops reading it; this check does not require that a Uuid line
                                // was seen first.
                                var nodeMatches = Regex.Matches(line, nodeRegexStr, RegexOptions.IgnoreCase);
                                if (nodeMatches.Count > 0)
                                {
                                    scriptPath = fileName;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any exception while reading, such as from an unreadable file, discards a path
                // already found and logs the script id.
                scriptPath = string.Empty;
                DynamoPlayerLogger.Default?.LogError($"Did not find a script which contains the guid: {scriptId}");
            }
            return scriptPath;
        }

        public static void ShowScriptNotFoundDialog()
        {
            string taskDialogId = "TaskDialog_AnalyticalAutomationTools_RequiredDynamoScript";
            // Error dialog with the resource title and message, a Close button only, and a footer
            // link built from the help text resource.
            TaskDialog dialog = new TaskDialog(Properties.Resources.R149)
            {
                Id = taskDialogId,
                MainInstruction = global::Autodesk.AnalyticalAutomationTools.Properties.Resources.R145,
                FooterText = "<a href=\"#\">" + Properties.Resources.String_TaskDialogHelpText + "</a>",
                AllowCancellation = true,
                CommonButtons = TaskDialogCommonButtons.Close,
                DefaultButton = TaskDialogResult.Close,
                TitleAutoPrefix = false,
                MainIcon = TaskDialogIcon.TaskDialogIconError
            };
            dialog.Show();
        }

        public static void ShowNoElementSelectedDialog()
        {
            string taskDialogId = "TaskDialog_AnalyticalAutomationTools_NoElementSelected";
            // Same layout as the not-found dialog, but with a warning icon and the no-selection
            // message.
            TaskDialog dialog = new TaskDialog(Properties.Resources.R149)
            {
                Id = taskDialogId,
                MainInstruction = global::Autodesk.AnalyticalAutomationTools.Properties.Resources.R146,
                FooterText = "<a href=\"#\">" + Properties.Resources.String_TaskDialogHelpText + "</a>",
                AllowCancellation = true,
                CommonButtons = TaskDialogCommonButtons.Close,
                DefaultButton = TaskDialogResult.Close,
                TitleAutoPrefix = false,
                MainIcon = TaskDialogIcon.TaskDialogIconWarning
            };
            dialog.Show();
        }

        /// <summary>
        /// Counts the process as a full install when an Identity.ini file sits in the folder of its
        /// main executable; a missing module path counts as not installed.
        /// </summary>
        public static bool IsRealInstall()
        {
            string installPath = Process.GetCurrentProcess()?.MainModule?.FileName;
            return !string.IsNullOrEmpty(installPath) && File.Exists(Path.Combine(Path.GetDirectoryName(installPath), "Identity.ini"));
        }
    }
}
