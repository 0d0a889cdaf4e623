using Autodesk.Revit.Addin.MacroManagerUI.Analytic;
using Autodesk.Revit.Addin.MacroManagerUI.Properties;
using Autodesk.Revit.Addin.MacroManagerUI.Utilities;
using System.Windows;

namespace Autodesk.Revit.Addin.MacroManagerUI.ViewModel;

/// <summary>
/// The paths of the .NET SDK and of the code editor; OK saves them in the settings.
/// </summary>
public class MacroConfigPathViewModel : ViewModelBase
{
    private string _dotNetPath;
    private string _vsCodePath;

    public MacroConfigPathViewModel()
    {
        // A setting that names no existing file shows the tool found in PATH, if any.
        _dotNetPath = MacroUtility.GetPath(Settings.Default.DotNetSDKBin, Consts.DefaultDotNETBin);
        _vsCodePath = MacroUtility.GetPath(Settings.Default.VSCodeBin, "code.cmd");
    }

    public string DotNetPath
    {
        get => _dotNetPath;
        set => SetProperty(ref _dotNetPath, value);
    }

    public string VSCodePath
    {
        get => _vsCodePath;
        set => SetProperty(ref _vsCodePath, value);
    }

    /// <summary>
    /// Saves both paths, reports them, and closes the dialog as accepted.
    /// </summary>
    public CommandHandler<Window> OkCommand => new CommandHandler<Window>(window =>
    {
        Save();
        if (window != null)
        {
            window.DialogResult = true;
        }
    });

    internal void Save()
    {
        Settings.Default.DotNetSDKBin = DotNetPath;
        Settings.Default.VSCodeBin = VSCodePath;
        Settings.Default.Save();
        MacroManagerAnalytics.Instance.TrackConfigPathEvent(VSCodePath, DotNetPath);
    }
}
