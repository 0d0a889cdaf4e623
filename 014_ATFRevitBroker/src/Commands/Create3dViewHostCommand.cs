using System;
using System.Collections.Generic;

namespace ATFRevitBroker.Commands
{
  /// <summary>
  /// Create a 3d view by providing a name
  /// </summary>
  /// <remarks>
    /// This command must be cancellable otherwise the Broker won't be able to kill the command
    /// </remarks>
  [CancellableCommand]
  internal class Create3dViewHostCommand : HostCommand
  {
    private readonly string m_ViewName;

    public Create3dViewHostCommand(List<string> args) : base(args)
    {
      // The view name is second and must not be blank; options may follow it.
      if (Args.Count < 2)
        throw new ArgumentOutOfRangeException(nameof(Args), "Revit file name and view name were expected.");

      ExtractRevitFileName(Args[0]);
      m_ViewName = Args[1];
      // This reads the constructor parameter rather than Args; both point to the base's list only
      // if the base keeps the same instance.
      if (string.IsNullOrWhiteSpace(args[1]))
        throw new ArgumentException("View name is empty.", nameof(Args));

      // Optional arguments are parsed after the two positional ones.
      var optional = ProcessOptionalArguments(Args, 2);
      ExtractProgress(optional);
    }

    public override void ExecuteCommand()
    {
      RceProxy.Create3DView(RevitFileName, m_ViewName);
    }
  }
}
