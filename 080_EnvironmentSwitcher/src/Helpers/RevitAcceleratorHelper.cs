/*
 * Stops, and later restarts, a process named by RevitAcceleratorProcessName in the current user
 * session. StopRevitAccelerator records the running process's executable path in
 * _revitAcceleratorProcessFileName before killing it, and StartRevitAccelerator relaunches from
 * that path. Start therefore does something only after a Stop that found the process; otherwise it
 * only logs.
 */
using System.Diagnostics;
using System.Linq;

namespace EnvironmentSwitcher.Helpers
{
    public class RevitAcceleratorHelper
    {
        private const string RevitAcceleratorProcessName = "RevitAccelerator";

        private readonly OutputFileAppender _outputFileAppender;

        /// <summary>
        /// Set by every GetRunningProcess call, including to null when no process is found, so a
        /// later Start reflects the most recent lookup.
        /// </summary>
        private string _revitAcceleratorProcessFileName;

        public RevitAcceleratorHelper(OutputFileAppender outputFileAppender)
        {
            _outputFileAppender = outputFileAppender;
        }

        public void StopRevitAccelerator()
        {
            var runningProcess = GetRunningProcess();

            if (runningProcess == null)
            {
                _outputFileAppender.Append("StopRevitAccelerator - PAC not running");
                return;
            }

            runningProcess.Kill();

            _outputFileAppender.Append("StopRevitAccelerator - stopped PAC");
        }

        public void StartRevitAccelerator()
        {
            if(string.IsNullOrEmpty(_revitAcceleratorProcessFileName))
            {
                _outputFileAppender.Append("StartRevitAccelerator - PAC not running");
                return;
            }

            var startInfo = new ProcessStartInfo(_revitAcceleratorProcessFileName) { UseShellExecute = true };
            Process.Start(startInfo);

            _outputFileAppender.Append("StartRevitAccelerator - restarted PAC");
        }

        private Process GetRunningProcess()
        {
            var currentSessionId = Process.GetCurrentProcess().SessionId;
            // Only a process in the same session as this program is matched, so instances
            // belonging to other logged-on users are left alone.
            var revitProcess = Process.GetProcessesByName(RevitAcceleratorProcessName)
                .FirstOrDefault(x => x.SessionId == currentSessionId);

            _revitAcceleratorProcessFileName = revitProcess?.MainModule?.FileName;

            _outputFileAppender.Append($"PAC sessionid={currentSessionId}, filename = {(!string.IsNullOrEmpty(_revitAcceleratorProcessFileName) ? _revitAcceleratorProcessFileName : "missing")}");

            return revitProcess;
        }
    }
}
