/*
 * Runs one environment switch end to end and turns its outcome into a SwitcherExitCodes value. It
 * refuses while RevitIsRunning reports true or Revit.ini is missing. Otherwise it stops the
 * accelerator process, runs the batch file for the target, restarts the accelerator and swaps the
 * recent-file lists. The batch file's code is the one returned.
 */
using System;
using EnvironmentSwitcher.Constants;

namespace EnvironmentSwitcher.Helpers
{
    public class SwitcherHelper
    {
        private readonly OutputFileAppender _outputFileAppender;
        private readonly RevitHelper _revitHelper;

        private readonly RecentFilesHelper _revitRecentFilesHelper;
        private readonly RevitAcceleratorHelper _revitAcceleratorHelper;
        private readonly BatchScriptHelper _batchScriptHelper;

        public SwitcherHelper(OutputFileAppender outputFileAppender,
                              RevitHelper revitHelper,
                              RevitAcceleratorHelper revitAcceleratorHelper,
                              BatchScriptHelper batchScriptHelper)
        {
            _outputFileAppender = outputFileAppender;
            _revitHelper = revitHelper;
            _revitAcceleratorHelper = revitAcceleratorHelper;
            _batchScriptHelper = batchScriptHelper;

            // Built here rather than passed in, and it shares the same log.
            _revitRecentFilesHelper = new RecentFilesHelper(_outputFileAppender);
        }

        public SwitcherExitCodes SwitchEnvironment(AutodeskEnvironments environment)
        {
            try
            {
                if (_revitHelper.RevitIsRunning())
                {
                    _outputFileAppender.Append("Revit is running. Need to close Revit in order to continue.");
                    return SwitcherExitCodes.RevitIsRunning;
                }

                if (!_revitHelper.RevitIniFileExists())
                {
                    _outputFileAppender.Append("Revit.ini file does not exists. Need to run Revit once in order to create it.");
                    return SwitcherExitCodes.RevitIniFileDoesNotExist;
                }

                // Must come before StartRevitAccelerator, because it records the executable path
                // that Start relaunches.
                _revitAcceleratorHelper.StopRevitAccelerator();

                var exitCode = _batchScriptHelper.RunBatchFile(environment);

                _revitAcceleratorHelper.StartRevitAccelerator();
                // For a switch to Commercial, the section now in Revit.ini is saved to
                // RecentFilesCommercial.temp, and the list from
                // RecentFilesAutodeskforGovernment.temp, if that file exists, is written in.
                _revitRecentFilesHelper.UpdateRecentFiles(environment, environment == AutodeskEnvironments.Commercial ? AutodeskEnvironments.FedRamp : AutodeskEnvironments.Commercial);
               
                return exitCode;
            }
            catch (Exception ex)
            {
                _outputFileAppender.Append(ex.Message + Environment.NewLine + ex.StackTrace);
                return SwitcherExitCodes.GenericError;
            }
            finally
            {
                // Flushes the log on every path, including the two early refusals and the
                // exception path.
                _outputFileAppender.Flush();
            }
        }
    }
}
