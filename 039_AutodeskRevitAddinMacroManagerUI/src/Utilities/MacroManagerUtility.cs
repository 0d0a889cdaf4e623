/*
 * Extension and helper methods that connect Revit's MacroManager to the add-in's view models. They
 * report whether macros can be used, build the module list for the tree, validate a new module
 * name, and look up modules and macros by exact name. Each call fetches the manager fresh through
 * MacroManager.GetMacroManager rather than caching it. Validation and the lookups catch
 * exceptions, write them to the Revit journal, and fall back to InvalidIdentifier or null.
 */
using Autodesk.Revit.Addin.MacroManagerUI.ViewModel;
using Autodesk.Revit.Addin.MacroManagerUI.ViewModel.Enums;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Macros;
using UserInputStatus = Autodesk.Revit.Addin.MacroManagerUI.ViewModel.UserInputStatus;

namespace Autodesk.Revit.Addin.MacroManagerUI.Utilities;

internal static class MacroManagerUtility
{
    /// <summary>
    /// Checks run in order: a null or disabled manager wins over everything else, and only then are
    /// the external tools checked, using the paths saved in the add-in settings.
    /// </summary>
    internal static MacrosStatus GetMacroStatus(this MacroManager macroManager)
    {
        if (macroManager == null || !macroManager.IsEnabled)
        {
            return MacrosStatus.MacrosDisabled;
        }

        // Both tools must resolve. For example, a valid SDK path with an invalid VS Code path
        // gives MacrosRequiredComponentMissing.
        if (MacroUtility.IsDotNetSDKInstalled(Properties.Settings.Default.DotNetSDKBin) &&
            MacroUtility.IsVSCodeInstalled(Properties.Settings.Default.VSCodeBin))
        {
            return MacrosStatus.MacrosEnabled;
        }
        else
        {
            return MacrosStatus.MacrosRequiredComponentMissing;
        }
    }

    internal static List<MacroModuleTreeItemViewModel> GetMacroTree(this Application application)
    {
        var macros = new List<MacroModuleTreeItemViewModel>();
        // A null application gives an empty list rather than null, so callers can bind the result
        // directly.
        if (application == null)
        {
            return macros;
        }

        MacroManager macroManger = MacroManager.GetMacroManager(application);
        // Null modules are skipped. Each remaining module becomes one top-level tree item that
        // also receives the application.
        foreach (var module in macroManger.Where(m => m is not null))
        {
            var item = new MacroModuleTreeItemViewModel(application, module);
            macros.Add(item);
        }

        return macros;
    }

    /// <summary>
    /// Maps Revit's status into the add-in's enum of the same name. A name Revit accepts can still
    /// be refused when a folder with that name already exists in the macro folder.
    /// </summary>
    internal static UserInputStatus ValidateMacroModuleName(Application application, string name, MacroLanguages language)
    {
        if (application == null || string.IsNullOrWhiteSpace(name))
        {
            return UserInputStatus.InvalidIdentifier;
        }

        try
        {
            MacroManager macroManger = MacroManager.GetMacroManager(application);
            if (macroManger != null)
            {
                switch (macroManger.CheckModuleName(name, GetMacroLanguageType(language)))
                {
                    case Autodesk.Revit.DB.Macros.UserInputStatus.OK:
                        // Example: Folder "C:\Macros " is trimmed and combined with "MyModule" to
                        // give "C:\Macros\MyModule". If that directory exists, DuplicatedFolder is
                        // returned instead of Normal.
                        var path = macroManger.Folder.ToString();
                        path = System.IO.Path.Combine(path.Trim(), name);
                        if (Directory.Exists(path))
                        {
                            return UserInputStatus.DuplicatedFolder;
                        }

                        return UserInputStatus.Normal;
                    case Autodesk.Revit.DB.Macros.UserInputStatus.NameTooLong:
                        return UserInputStatus.NameTooLong;
                    case Autodesk.Revit.DB.Macros.UserInputStatus.DuplicatedName:
                        return UserInputStatus.DuplicatedName;
                    case Autodesk.Revit.DB.Macros.UserInputStatus.InvalidIdentifier:
                        return UserInputStatus.InvalidIdentifier;
                    // Any other Revit status is reported as InvalidIdentifier.
                    default:
                        return UserInputStatus.InvalidIdentifier;
                }
            }
        }
        catch (Exception ex)
        {
            // Exceptions do not propagate. After the journal entry the method falls through to
            // InvalidIdentifier, the same result as a null manager.
            application.WriteJournalComment($"Failed to validate new macro module name: {ex.Message}", true);
        }

        return UserInputStatus.InvalidIdentifier;
    }

    internal static MacroModule GetMacroModule(Application application, string name)
    {
        if (application == null || string.IsNullOrWhiteSpace(name))
        {
            return null;
        }

        try
        {
            MacroManager macroManger = MacroManager.GetMacroManager(application);
            if (macroManger == null || !macroManger.Any())
            {
                return null;
            }

            // The match is exact and case-sensitive on the module name, and the first match is
            // returned. Modules with a null name never match.
            return macroManger.FirstOrDefault(m => m.Name is string moduleName && moduleName == name);
        }
        catch (Exception ex)
        {
            application.WriteJournalComment($"Macro module search failed: {ex.Message}", true);
        }

        return null;
    }

    /// <summary>
    /// Finds the module by exact name, then the macro by exact name inside it. If several modules
    /// share the name, each is searched in turn until one holds the macro. Null modules and macros
    /// are skipped.
    /// </summary>
    internal static Macro GetMacro(Application application, string moduleName, string macroName)
    {
        if (application == null || string.IsNullOrWhiteSpace(moduleName) || string.IsNullOrWhiteSpace(macroName))
        {
            return null;
        }

        try
        {
            MacroManager macroManager = MacroManager.GetMacroManager(application);
            if (macroManager == null || !macroManager.Any())
            {
                return null;
            }

            foreach (var module in macroManager)
            {
                if (module is not null && module.Name is string name && name == moduleName)
                {
                    foreach (var macro in module)
                    {
                        if (macro is not null && macro.Name is string mName && mName == macroName)
                        {
                            return macro;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            application.WriteJournalComment($"Macro search failed: {ex.Message}", true);
        }

        return null;
    }

    /// <summary>
    /// Every MacroLanguages value, CSharp included, yields MacroLanguageType.CS.
    /// </summary>
    internal static MacroLanguageType GetMacroLanguageType(MacroLanguages language)
    {
        MacroLanguageType type = MacroLanguageType.CS;
        if (language == MacroLanguages.CSharp)
        {
            type = MacroLanguageType.CS;
        }

        return type;
    }
}
