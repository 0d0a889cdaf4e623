/*
 * Asks the host to write a model file's coordinates to an output file, given with ".xml". It takes
 * exactly two arguments, so a third argument is rejected rather than ignored.
 */
using System;
using System.Collections.Generic;

namespace ATFRevitBroker.Commands
{
  /// <summary>
  /// Extract Project Location
  /// </summary>
  internal sealed class CoordinatesCommand : HostCommand
  {
    public CoordinatesCommand(List<string> args)
      : base(args)
    {
      if (Args.Count != 2)
        throw new ArgumentOutOfRangeException(nameof(Args), "Revit file name and output file name were expected.");

      ExtractRevitFileName(Args[0]);
      ExtractOutputFileName(Args[1], ".xml");
    }

    public override void ExecuteCommand()
    {
      RceProxy.GetCoordinates(RevitFileName, OutputFileName);
    }
  }
}
