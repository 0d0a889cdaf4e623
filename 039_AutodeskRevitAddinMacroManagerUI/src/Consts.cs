namespace Autodesk.Revit.Addin.MacroManagerUI;

/// <summary>
/// Names of the macro project template and of the tools the Macro Manager runs.
/// </summary>
internal static class Consts
{
    /// <summary>
    /// The short name of the macro project template, as "dotnet new" lists and makes it.
    /// </summary>
    internal const string MacroTemplateName = "macromodule";

    /// <summary>
    /// The template package, in the MacroTemplate folder beside the host and, once installed, in the user's template cache.
    /// </summary>
    internal const string MacroTemplateFileName = "MacroModule.Template.1.0.0.nupkg";

    /// <summary>
    /// The .NET SDK's command, looked up in PATH when the setting names no file.
    /// </summary>
    internal const string DefaultDotNETBin = "dotnet.exe";
}
