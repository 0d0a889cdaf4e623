/*
 * Asks the host to close a loaded model file. Exactly one argument, the file name, is accepted, so
 * both zero and two arguments throw ArgumentOutOfRangeException.
 */
using System;
using System.Collections.Generic;

namespace ATFRevitBroker.Commands
{
  /// <summary>
  /// Close the RevitFile loaded into RCEHost
  /// </summary>
  internal sealed class CloseRvtHostCommand : HostCommand
  {
    public CloseRvtHostCommand(List<string> args) : base(args)
    {
      if (Args.Count != 1)
        throw new ArgumentOutOfRangeException(nameof(Args), "Revit file name was expected.");

      ExtractRevitFileName(Args[0]);
    }

    public override void ExecuteCommand()
    {
      RceProxy.CloseRevitFile(RevitFileName);
    }
  }
}
