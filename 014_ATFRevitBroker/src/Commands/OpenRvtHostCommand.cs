using System;
using System.Collections.Generic;
using System.IO;

using ATFRevitGrpcInterface;

namespace ATFRevitBroker.Commands
{
    // Broker "OpenRvt" command implementation. Invokes "RceProxy" to
    // open a Revit document.
    //
    [CancellableCommand]
    internal sealed class OpenRvtHostCommand : HostCommand
    {
        /// <summary>
        /// Only the Revit file is required; any later arguments are switches.
        /// </summary>
        public OpenRvtHostCommand(List<string> args) : base(args)
        {
            if (Args.Count == 0)
                throw new System.ArgumentOutOfRangeException("Args", "Revit file name was expected.");

            // extract Revit file
            ExtractRevitFileName(Args[0]);

            IDictionary<string, string> optionals = ProcessOptionalArguments(Args, 1);

            // extract 'ProgressStyle'
            ExtractProgress(optionals);
        }

        public override void ExecuteCommand()
        {
            ConsoleWriteLine(Path.GetFileName(RevitFileName) + " -> ");

            // The background ping only runs when progress is shown; a null in a using statement is
            // allowed and nothing is disposed.
            using (m_progressStyle == ProgressStyle.Quiet ? null : new BackgroundPing(RceProxy, m_progressStyle))
            {
                // If background 'Ping' is in progress we need to turn it off
                // and turn them back on at the end.   This is true for all
                // synchronous gRPC calls that do not execute in the context of
                // 'Idling'.
                var oldProgress = RceProxy.SetProgress(m_progressStyle);

                // SetProgress returns the previous style, which is restored after the open.
                RceProxy.OpenRevitFile(RevitFileName);

                // Not in a finally block, so if the open throws, the previous style is not
                // restored.
                RceProxy.SetProgress(oldProgress);
            }

            ConsoleWriteLine("-> " + Path.GetFileName(RevitFileName) + ".");
        }
    }
}
