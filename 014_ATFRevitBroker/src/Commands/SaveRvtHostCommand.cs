using System;
using System.Collections.Generic;
using System.IO;

using ATFRevitGrpcInterface;

namespace ATFRevitBroker.Commands
{
    // Broker "SaveRvt" command implementation. Invokes "RceProxy" to
    // save a Revit document to another file.
    //
    internal sealed class SaveRvtHostCommand : HostCommand
    {
        /// <summary>
        /// Exactly two arguments are required: the source Revit file and a .rvt output.
        /// </summary>
        public SaveRvtHostCommand(List<string> args) : base(args)
        {
            if (Args.Count != 2)
                throw new System.ArgumentOutOfRangeException("Args", "Revit file name and output file name were expected.");

            // extract Revit file
            ExtractRevitFileName(Args[0]);

            // extract output Revit file
            ExtractOutputFileName(Args[1], ".rvt");
        }

        public override void ExecuteCommand()
        {
            Console.WriteLine("Opening " + Path.GetFileName(RevitFileName) + "...");
            // Opening and saving happen in this single host call; the console lines are written
            // whether progress is on or not.
            RceProxy.SaveRevitFile(RevitFileName, OutputFileName);
            Console.WriteLine("Saved to " + Path.GetFileName(OutputFileName) + ".");
        }
    }
}
