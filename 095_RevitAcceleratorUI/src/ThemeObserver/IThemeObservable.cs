using RevitAccelerator.UI.Helpers;

namespace RevitAccelerator.UI.ThemeObserver
{
    /// <summary>
    /// Keeps the UI elements that follow the theme and tells them the current one.
    /// </summary>
    public interface IThemeObservable
    {
        AppTheme CurrentPacTheme { get; set; }

        void Add(IUIElementObserver uiElement);

        void Remove(IUIElementObserver uiElement);

        void SetAppTheme();
    }
}
