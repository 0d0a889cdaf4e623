// Stand-in for the host's UI framework services: how the host's own process was started.
using System.Diagnostics;

namespace UIFrameworkServices
{
    public static class UIPackageServices
    {
        /// <summary>Fills in the running host's program and arguments.</summary>
        public static bool GetRevitProcessStartInfo(ref ProcessStartInfo startInfo)
        {
            var process = Process.GetCurrentProcess();
            startInfo.FileName = process.MainModule?.FileName ?? string.Empty;
            startInfo.Arguments = string.Join(" ", System.Environment.GetCommandLineArgs());
            startInfo.WorkingDirectory = System.Environment.CurrentDirectory;
            return startInfo.FileName.Length > 0;
        }
    }
}
