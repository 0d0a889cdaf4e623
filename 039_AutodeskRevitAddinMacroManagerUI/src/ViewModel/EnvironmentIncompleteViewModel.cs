using Autodesk.Revit.Addin.MacroManagerUI.Dialog;
using Autodesk.Revit.Addin.MacroManagerUI.Properties;
using Autodesk.Revit.Addin.MacroManagerUI.Utilities;
using Autodesk.Revit.UI;

namespace Autodesk.Revit.Addin.MacroManagerUI.ViewModel;

/// <summary>
/// Which of the components that macros need (.NET SDK, code editor) are missing, and how to get or point at them.
/// </summary>
public class EnvironmentIncompleteViewModel : ViewModelBase
{
    private readonly UIApplication _uiApp;
    private bool _isDotNetSDKInstalled;
    private bool _isVSCodeInstalled;
    private CommandHandler _updateStatusCommand;
    private CommandHandler _configPathCommand;

    public EnvironmentIncompleteViewModel(UIApplication uiApp)
    {
        _uiApp = uiApp;
        UpdateStatus();
    }

    public bool IsDotNetSDKInstalled
    {
        get => _isDotNetSDKInstalled;
        private set => SetProperty(ref _isDotNetSDKInstalled, value);
    }

    public bool IsVSCodeInstalled
    {
        get => _isVSCodeInstalled;
        private set => SetProperty(ref _isVSCodeInstalled, value);
    }

    public bool IsEnvironmentComplete => IsDotNetSDKInstalled && IsVSCodeInstalled;

    /// <summary>
    /// Checks the components again, with the paths the settings hold now.
    /// </summary>
    public CommandHandler UpdateStatusCommand => _updateStatusCommand ??= new CommandHandler(UpdateStatus);

    /// <summary>
    /// Opens the tool paths dialog, and checks the components again when it is confirmed.
    /// </summary>
    public CommandHandler ConfigPathCommand => _configPathCommand ??= new CommandHandler(() =>
    {
        var dialog = new MacroPathSettingDialog() { DataContext = new MacroConfigPathViewModel() };
        dialog.SetParent(_uiApp.MainWindowHandle);
        if (dialog.ShowDialog() == true)
        {
            UpdateStatus();
        }
    });

    private void UpdateStatus()
    {
        IsDotNetSDKInstalled = MacroUtility.IsDotNetSDKInstalled(Settings.Default.DotNetSDKBin);
        IsVSCodeInstalled = MacroUtility.IsVSCodeInstalled(Settings.Default.VSCodeBin);
        OnPropertyChanged(nameof(IsEnvironmentComplete));
    }
}
