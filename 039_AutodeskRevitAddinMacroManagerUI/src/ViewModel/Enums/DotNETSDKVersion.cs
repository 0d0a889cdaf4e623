/*
 * Lists the selectable .NET SDK versions; each Description holds its version text.
 */
using System.ComponentModel;

namespace Autodesk.Revit.Addin.MacroManagerUI.ViewModel.Enums;

public enum DotNETSDKVersion
{
    [Description("7.0")]
    DotNET7 = 7,
    [Description("8.0")]
    DotNET8 = 8,
}
