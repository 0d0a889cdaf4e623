/*
 * Thin helpers that start a process, defaulting to shell execution so files and links open with
 * their registered handlers.
 */
using System.Diagnostics;

namespace UserInterfaceUtility.Framework.Processes
{
    public static class ProcessUtils
    {
        public static Process ProcessStart(
            string fileName, string arguments = null, bool useShellExecute = true,
            bool createNoWindow = true)
        {
            ProcessStartInfo psi = new ProcessStartInfo();

            psi.UseShellExecute = useShellExecute;
            psi.CreateNoWindow = createNoWindow;
            psi.FileName = fileName;
            // Blank or whitespace-only arguments are left unset.
            if (!string.IsNullOrWhiteSpace(arguments))
                psi.Arguments = arguments;
            return Process.Start(psi);
        }

        public static Process ProcessStart(ProcessStartInfo psi)
        {
            // Overrides the caller's setting on the passed object itself.
            psi.UseShellExecute = true;
            return Process.Start(psi);
        }
    }
}
