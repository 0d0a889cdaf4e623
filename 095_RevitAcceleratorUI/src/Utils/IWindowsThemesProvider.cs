using RevitAccelerator.UI.Helpers;

namespace RevitAccelerator.UI.Utils
{
    /// <summary>
    /// Reads the app theme the machine is set to.
    /// </summary>
    public interface IWindowsThemesProvider
    {
        AppTheme GetWindowsThemeOnMachine();
    }
}
