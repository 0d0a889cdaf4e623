// Stand-in for the outside exporter library: starts and stops the exporter. The real one loads the native facade and the engine
// found in the engine folder; the stand-in checks the folder and keeps the messages the exporter writes.
using System.Collections.Generic;
using System.IO;

namespace DatasmithRevitExporter
{
    public static class DatasmithRevitApplication
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>What the exporter reported, as its messages window lists it.</summary>
        public static List<string> Messages { get; } = new List<string>();

        public static bool InitializeDatasmith(bool hasValidGPU, string engineDir)
        {
            IsInitialized = hasValidGPU && Directory.Exists(Path.Combine(engineDir, "Binaries"));
            Messages.Add(IsInitialized ? $"Direct link started with the engine in {engineDir}." : "Direct link not started: no valid graphics driver or engine.");
            return IsInitialized;
        }

        public static void Shutdown()
        {
            IsInitialized = false;
            FDocument.DestroyAll();
        }
    }
}
