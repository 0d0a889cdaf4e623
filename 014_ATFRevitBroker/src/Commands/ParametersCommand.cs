using System;
using System.Collections.Generic;

using ATFRevitGrpcInterface;

namespace ATFRevitBroker.Commands
{
    // Broker "ParametersCommand" command implementation. Invokes "RceProxy" to
    // extract 'Source Property Set'.
    //
    internal sealed class ParametersCommand : HostCommand
    {
        /// <summary>
        /// Exactly two arguments; extras are rejected, unlike most other commands.
        /// </summary>
        public ParametersCommand(List<string> args) : base(args)
        {
            if (Args.Count != 2)
                throw new System.ArgumentOutOfRangeException("Args", "Revit file name and output Xml file name were expected.");

            // extract Revit file
            ExtractRevitFileName(Args[0]);

            // extract output XML file
            ExtractOutputFileName(Args[1], ".xml");
        }

        public override void ExecuteCommand()
        {
            RceProxy.GetParameters(RevitFileName, OutputFileName);
        }

    }
}
