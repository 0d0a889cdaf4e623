using System;
using System.Collections.Generic;
using System.Linq;

using ATFRevitGrpcInterface;

namespace ATFRevitBroker.Commands
{
    // Broker "RevitInfo" command implementation. Invokes "RceProxy" to
    // extract 'Source Property Set'.
    //
    [CancellableCommand]
    internal class InfoCommand : HostCommand
    {
        /// <summary>
        /// The output XML must end in .xml; switches start at index 2.
        /// </summary>
        public InfoCommand(List<string> args) : base(args)
        {
            if (Args.Count < 2)
                throw new System.ArgumentOutOfRangeException("Args", "Revit file name and output file name were expected.");

            // extract Revit file
            ExtractRevitFileName(Args[0]);

            // extract output XML file
            ExtractOutputFileName(Args[1], ".xml");

            IDictionary<string, string> optionals = ProcessOptionalArguments(Args, 2);

            // extract 'ProgressStyle'
            ExtractProgress(optionals);
        }

        public override void ExecuteCommand()
        {
            RceProxy.CaptureInfo(RevitFileName, OutputFileName);
        }

    }
}
