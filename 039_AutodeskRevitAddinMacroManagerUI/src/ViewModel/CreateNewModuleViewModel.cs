using Autodesk.Revit.Addin.MacroManagerUI.Utilities;
using Autodesk.Revit.Addin.MacroManagerUI.ViewModel.Enums;
using System.Windows;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace Autodesk.Revit.Addin.MacroManagerUI.ViewModel;

/// <summary>
/// The new module's name and language; OK closes the dialog only for a name the macro manager accepts.
/// </summary>
public class CreateNewModuleViewModel : ViewModelBase
{
    private readonly Application _application;
    private readonly nint _mainWindowHandle;
    private string _moduleName = string.Empty;
    private MacroLanguages _language = MacroLanguages.CSharp;

    public CreateNewModuleViewModel(Application application, nint mainWindowHandle)
    {
        _application = application;
        _mainWindowHandle = mainWindowHandle;
    }

    public string ModuleName
    {
        get => _moduleName;
        set
        {
            SetProperty(ref _moduleName, value);
            OnPropertyChanged(nameof(InputStatus));
        }
    }

    public MacroLanguages Language
    {
        get => _language;
        set
        {
            SetProperty(ref _language, value);
            OnPropertyChanged(nameof(InputStatus));
        }
    }

    public IEnumerable<ValueDescription> Languages => EnumUtilities.GetAllValuesAndDescriptions(typeof(MacroLanguages));

    /// <summary>
    /// Whether the name can be a new module's, and why not.
    /// </summary>
    internal UserInputStatus InputStatus => MacroManagerUtility.ValidateMacroModuleName(_application, ModuleName, Language);

    public bool IsInputValid => InputStatus == UserInputStatus.Normal;

    /// <summary>
    /// Closes the dialog as accepted, when the name is valid.
    /// </summary>
    public CommandHandler<Window> OkCommand => new CommandHandler<Window>(window =>
    {
        if (IsInputValid && window != null)
        {
            window.DialogResult = true;
        }
    });
}
