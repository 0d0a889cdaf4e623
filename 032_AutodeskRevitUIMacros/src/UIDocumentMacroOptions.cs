/*
 * Three macro-handling choices with fixed values 0 to 2: prompt, disable, enable.
 */
namespace Autodesk.Revit.UI.Macros
{
    public enum UIDocumentMacroOptions
    {
        Prompt = 0,
        DisableMacros = 1,
        EnableMacros = 2
    }
}
