/*
 * Prints the host version, and only when an argument was given and produced an output file name
 * does it also have RceProxy write Revit versions to that .xml file.
 */
using System;
using System.Collections.Generic;

namespace ATFRevitBroker.Commands
{
    internal sealed class VersionHostCommand : HostCommand
    {
        public VersionHostCommand(List<string> args) : base(args)
        {
            if (Args.Count > 0)
            {
                ExtractOutputFileName(Args[0], ".xml");
            }
        }

        public override void ExecuteCommand()
        {
            Console.WriteLine(RceProxy.GetHostVersion());
            if (OutputFileName != null)
            {
                RceProxy.GetRevitVersions(OutputFileName);
            }
        }
    }
}
