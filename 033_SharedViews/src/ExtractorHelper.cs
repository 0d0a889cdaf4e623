/*
 * Writes the views to extract into index.json, runs the extractor as a hidden child process on
 * that file and the model copy, waits off the calling thread, and returns the output folder. All
 * methods share one static process field, so cancellation, shutdown and the running check act on
 * the latest run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace SharedViews
{
    /// <summary>
    /// Runs the extractor program (RevitExtractor.exe beside the add-in) over the model's copy: it reads the views to
    /// extract from index.json in the copy's folder and writes what it extracts to the folder's output folder. One runs at a time.
    /// </summary>
    internal static class ExtractorHelper
    {
        private const string ExtractorFileName = "RevitExtractor.exe";
        /// <summary>
        /// The latest extractor started. It is null before the first run and kept after exit so
        /// ExitCode can be read.
        /// </summary>
        private static Process s_extractor;

        public static bool CheckNoExtractorRunning()
        {
            return s_extractor == null || s_extractor.HasExited;
        }

        public static async Task<string> ExtractData(string folder, string mainFile, IList<Autodesk.Revit.DB.ElementId> view3dIds,
            IList<Autodesk.Revit.DB.ElementId> view2dIds, CancellationToken token, string journalDirectory)
        {
            string indexJson = Path.Combine(folder, "index.json");
            // Example: 3D ids 101 and 102 with no 2D ids give views3d [101,102], views2d [],
            // Has3DViewing true and Has2DViewing false.
            File.WriteAllText(indexJson, new JObject
            {
                ["views3d"] = new JArray(view3dIds.Select(id => id.Value)),
                ["views2d"] = new JArray(view2dIds.Select(id => id.Value)),
                ["Has3DViewing"] = view3dIds.Count > 0,
                ["Has2DViewing"] = view2dIds.Count > 0,
            }.ToString());

            string extractor = Path.Combine(Path.GetDirectoryName(typeof(ExtractorHelper).Assembly.Location), ExtractorFileName);
            // Both paths are quoted so spaces survive. -journalPath is added only when a journal
            // folder is given.
            var startInfo = new ProcessStartInfo(extractor, $"\"{indexJson}\" \"{mainFile}\"" + (string.IsNullOrEmpty(journalDirectory) ? "" : $" -journalPath \"{journalDirectory}\""))
            {
                UseShellExecute = false,
                CreateNoWindow = true,
            };
            s_extractor = Process.Start(startInfo);
            // A cancel kills the process, which ends the wait. Disposing the registration
            // afterwards keeps a late cancel from killing a later run.
            using (token.Register(() => Kill()))
            {
                await Task.Run(() => s_extractor.WaitForExit());
            }
            // This is checked before the exit code, so a killed run ends as cancellation rather
            // than as an extractor error.
            token.ThrowIfCancellationRequested();
            if (s_extractor.ExitCode != 0)
            {
                throw new ExtractInternalException($"The extractor ended with code {s_extractor.ExitCode}.");
            }
            return Path.Combine(folder, "output");
        }

        /// <summary>The host closes: an extraction still running is stopped.</summary>
        public static void OnShutdown()
        {
            Kill();
        }

        private static void Kill()
        {
            // The process may end on its own between the check and Kill. The exception that
            // follows is ignored.
            try
            {
                if (!CheckNoExtractorRunning())
                {
                    s_extractor.Kill();
                }
            }
            catch (InvalidOperationException)
            {
            }
        }
    }
}
