/*
 * Decides the app theme by comparing the string form of the Windows background color with white's
 * string form.
 */
using RevitAccelerator.UI.Helpers;
using System.Windows.Media;
using Windows.UI.ViewManagement;

namespace RevitAccelerator.UI.Utils
{
    public class WindowsThemesProvider : IWindowsThemesProvider
    {
        public AppTheme GetWindowsThemeOnMachine()
        {
            var uiSettings = new UISettings();
            var uiElementName = uiSettings.GetColorValue(UIColorType.Background).ToString();
            // Any background that doesn't match white, including other light shades, is reported
            // as Dark.
            return uiElementName == Colors.White.ToString() ? AppTheme.Light : AppTheme.Dark;
        }
    }

}
