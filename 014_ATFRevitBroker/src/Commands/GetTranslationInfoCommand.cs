/*
 * Validates a Revit input and an XML output path, reads an optional Expanded switch, and asks the
 * host proxy to write translation information to that XML file.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ATFRevitGrpcInterface;

namespace ATFRevitBroker.Commands
{
    // Broker command implementation. Invokes "RceProxy" to
    // extract translation information into an XML file.
    //
    [CancellableCommand]
    internal class GetTranslationInfoCommand : HostCommand
    {
        public GetTranslationInfoCommand(List<string> args) : base(args)
        {
            // At least two arguments are needed; anything after the second is parsed as a switch.
            if (Args.Count < 2)
                throw new System.ArgumentOutOfRangeException("Args", "Revit file name and output file name were expected.");

            // extract Revit file
            ExtractRevitFileName(Args[0]);

            // extract output XML file
            ExtractOutputFileName(Args[1], ".xml");

            IDictionary<string, string> optionals = ProcessOptionalArguments(Args, 2);

            // extract 'Expanded'
            string tmp;
            // Only the switch's presence counts, so "-Expanded=false" still sets the flag to true.
            if (optionals.TryGetValue("Expanded", out tmp))
                m_NeedExpanded = true;
        }

        public override void ExecuteCommand()
        {
            RceProxy.ExtractTranslationInfo(RevitFileName, OutputFileName, m_NeedExpanded);
        }

        private readonly bool m_NeedExpanded = false;
    }
}
