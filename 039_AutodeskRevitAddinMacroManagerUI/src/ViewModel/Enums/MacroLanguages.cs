/*
 * Lists the macro languages; C# is the only value, and its Description holds the label.
 */
using System.ComponentModel;

namespace Autodesk.Revit.Addin.MacroManagerUI.ViewModel.Enums;

public enum MacroLanguages
{
    [Description("C#")]
    CSharp = 0
}
