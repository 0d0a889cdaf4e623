/*
 * Asks the host to export a model file to IFC. The command takes the model name, the output name
 * given with ".ifc", and a Version switch. The switch name must match in any letter case, and its
 * value must be IFC2X3 or IFC4X3.
 */
using System;
using System.Collections.Generic;

namespace ATFRevitBroker.Commands
{
  internal sealed class CreateIfcHostCommand : HostCommand
  {
    public CreateIfcHostCommand(List<string> args)
      : base(args)
    {
      if (Args.Count < 3)
        throw new ArgumentOutOfRangeException(nameof(Args), "Revit file name, output file name, and options were expected.");

      ExtractRevitFileName(Args[0]);
      ExtractOutputFileName(Args[1], ".ifc");
      ExtractSwitch(Args[2], out var name, out var value);
      if (!string.Equals(name, "Version", StringComparison.OrdinalIgnoreCase))
        throw new ArgumentOutOfRangeException(nameof(Args), $"'Version' expected, not '{name}'.");
      // The value is compared in upper case, but m_IFCVersion keeps the text as typed, so "ifc4x3"
      // reaches the host in lower case. Arguments after the third are never read.
      switch (value.ToUpper())
      {
        case "IFC2X3":
        case "IFC4X3":
          m_IFCVersion = value;
          break;
        default:
          throw new ArgumentOutOfRangeException(nameof(Args), $"Unsupported 'Version' value: '{value}'.");
      }
    }

    public override void ExecuteCommand()
    {
      RceProxy.CreateIfcFile(RevitFileName, OutputFileName, m_IFCVersion);
    }

    #region Private Fields
    private string m_IFCVersion;
    #endregion
  }
}
