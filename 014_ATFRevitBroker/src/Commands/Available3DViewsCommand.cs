/*
 * Asks the host to list the 3D views of a model file into an output file. It needs the model name
 * and then the output name, given with ".xml". Any arguments from index 2 onward are treated as
 * optional ones, read by ExtractProgress.
 */
using System;
using System.Collections.Generic;

namespace ATFRevitBroker.Commands
{
  /// <summary>
  /// Available 3D Views
  /// </summary>
  [CancellableCommand]
  internal sealed class Available3DViewsCommand : HostCommand
  {
    public Available3DViewsCommand(List<string> args)
      : base(args)
    {
      if (Args.Count < 2)
        throw new ArgumentOutOfRangeException(nameof(Args), "Revit file name and output file name were expected.");

      ExtractRevitFileName(Args[0]);
      ExtractOutputFileName(Args[1], ".xml");

      var optional = ProcessOptionalArguments(Args, 2);
      ExtractProgress(optional);
    }

    public override void ExecuteCommand()
    {
      RceProxy.Available3DViews(RevitFileName, OutputFileName);
    }
  }
}
