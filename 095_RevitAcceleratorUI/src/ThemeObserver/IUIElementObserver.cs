using RevitAccelerator.UI.Helpers;

namespace RevitAccelerator.UI.ThemeObserver
{
    /// <summary>
    /// A part of the UI that is told the theme to show.
    /// </summary>
    public interface IUIElementObserver
    {
        void SetTheme(AppTheme theme);
    }
}
