using System;
using System.Collections.Generic;
using System.Linq;

using ATFRevitGrpcInterface;

namespace ATFRevitBroker.Commands
{
    // Broker "GetReferences" command implementation. Invokes "RceProxy" to
    // extract external references.
    //
    internal class GetReferencesCommand : HostCommand
    {
        /// <summary>
        /// Takes exactly two positional arguments; any extra ones are ignored because no switches
        /// are parsed.
        /// </summary>
        public GetReferencesCommand(List<string> args) : base(args)
        {
            if (Args.Count < 2)
                throw new System.ArgumentOutOfRangeException("Args", "Revit file name and output file name were expected.");

            // extract Revit file
            ExtractRevitFileName(Args[0]);

            // extract output XML file
            ExtractOutputFileName(Args[1], ".xml");
        }

        /// <summary>
        /// Writes what the host reports about the Revit file into the XML output file.
        /// </summary>
        public override void ExecuteCommand()
        {
            RceProxy.CaptureProjectFileInfo(RevitFileName, OutputFileName);
        }
    }
}
