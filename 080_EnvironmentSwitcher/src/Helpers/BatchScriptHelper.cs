/*
 * Runs one of two batch scripts from the folder that the identity manager helper reports, chosen
 * by a given environment, and turns the script's exit code into a SwitcherExitCodes value.
 * RunBatchFile resolves the script name and starts the script without a shell or window, capturing
 * its standard output. It copies that output into the shared output file and logs both the raw and
 * the mapped exit code.
 */
using System;
using System.Diagnostics;
using System.IO;
using EnvironmentSwitcher.Constants;

namespace EnvironmentSwitcher.Helpers
{
    public class BatchScriptHelper
    {
        private readonly OutputFileAppender _outputFileAppender;
        private readonly JalranixIdentityManagerHelper _jalranixIdentityManagerHelper;
        public BatchScriptHelper(OutputFileAppender outputFileAppender, JalranixIdentityManagerHelper jalranixIdentityManagerHelper)
        {
            _outputFileAppender = outputFileAppender;
            _jalranixIdentityManagerHelper = jalranixIdentityManagerHelper;
        }

        /// <summary>
        /// Blocks until the script finishes. An environment other than Commercial or FedRamp throws
        /// from GetBatchFileName before any process is started.
        /// </summary>
        public SwitcherExitCodes RunBatchFile(AutodeskEnvironments environment)
        {
            var batchFileName = GetBatchFileName(environment);

            var startInfo = new Process();
            startInfo.StartInfo.FileName = Path.Combine(_jalranixIdentityManagerHelper.GetJalranixIdentityManagerLocation(), batchFileName);
            startInfo.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
            startInfo.StartInfo.UseShellExecute = false;
            startInfo.StartInfo.RedirectStandardOutput = true;
            startInfo.StartInfo.CreateNoWindow = true;
            _outputFileAppender.Append($"Running '{startInfo.StartInfo.FileName}'.");
            startInfo.Start();

            // Standard output is read to the end before WaitForExit, so the child cannot stall on
            // a full output pipe while this thread waits for it to exit.
            var output = startInfo.StandardOutput.ReadToEnd();
            _outputFileAppender.Append(Environment.NewLine + output);
            startInfo.WaitForExit();
            SwitcherExitCodes switcherExitCode;
            // Only the two script codes are recognised. Every other exit code becomes
            // ScriptUnknown, while the raw number is still logged below.
            switch (startInfo.ExitCode)
            {
                case (int)SwitcherExitCodes.ScriptSuccess:
                    switcherExitCode = SwitcherExitCodes.ScriptSuccess;
                    break;
                case (int)SwitcherExitCodes.ScriptError:
                    switcherExitCode = SwitcherExitCodes.ScriptError;
                    break;
                default:
                    switcherExitCode = SwitcherExitCodes.ScriptUnknown;
                    break;
            }

            _outputFileAppender.Append($"Ran '{batchFileName}' script with exit code '{startInfo.ExitCode}' and SwitcherExitCodes = '{switcherExitCode}'");
            return switcherExitCode;
        }

        /// <summary>
        /// Returns the script named after the other environment: Commercial gives the federal
        /// script and FedRamp gives the commercial one.
        /// </summary>
        private string GetBatchFileName(AutodeskEnvironments environment)
        {
            string batchFileName;
            switch (environment)
            {
                case AutodeskEnvironments.Commercial:
                    batchFileName = "environment_federal_us.bat";
                    break;
                case AutodeskEnvironments.FedRamp:
                    batchFileName = "environment_commercial.bat";
                    break;
                default:
                    throw new ArgumentException($"Invalid environment = '{environment}'");
            }

            return batchFileName;
        }
    }
}
