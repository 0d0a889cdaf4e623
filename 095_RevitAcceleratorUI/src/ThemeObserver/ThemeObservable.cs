/*
 * Keeps a list of UI elements and the current theme, which is read from the provider at
 * construction. SetAppTheme pushes that theme to each element in the order it was added. A handler
 * on the system-wide user-preference event re-reads the Windows theme and pushes it to the
 * elements only when it differs from the stored theme.
 */
using System.Collections.Generic;
using Autodesk.Extensions;
using Microsoft.Win32;
using RevitAccelerator.UI.Helpers;
using RevitAccelerator.UI.SystemTray;
using RevitAccelerator.UI.Utils;

namespace RevitAccelerator.UI.ThemeObserver
{
    public class ThemeObservable : IThemeObservable
    {
        private readonly List<IUIElementObserver> _uiElements;
        private readonly IWindowsThemesProvider _windowsThemesProvider;

        public ThemeObservable(IWindowsThemesProvider windowsThemesProvider)
        {
            _windowsThemesProvider = windowsThemesProvider;
            CurrentPacTheme = _windowsThemesProvider.GetWindowsThemeOnMachine();
            _uiElements = new List<IUIElementObserver>();
            // SystemEvents is static, so this subscription holds a reference to this instance
            // until it is removed.
            SystemEvents.UserPreferenceChanged += UserPreferenceChangedHandler;
        }

        public AppTheme CurrentPacTheme { get; set; }

        public void Add(IUIElementObserver uiElement)
        {
            _uiElements.Add(uiElement);
        }

        public void Remove(IUIElementObserver uiElement)
        {
            _uiElements.Remove(uiElement);
        }

        public void SetAppTheme()
        {
            foreach (var observer in _uiElements)
            {
                observer.SetTheme(CurrentPacTheme);
            }
        }

        public void UserPreferenceChangedHandler(object sender, UserPreferenceChangedEventArgs e)
        {
            Check.IsNotNull(e, nameof(e));
            // Only General-category changes lead to a re-read of the theme; all other categories
            // return early.
            if (e.Category != UserPreferenceCategory.General)
            {
               return; 
            }

            var windowsTheme = _windowsThemesProvider.GetWindowsThemeOnMachine();
            // Re-applying is skipped when the theme is unchanged, so unrelated General changes
            // cause no UI updates.
            if (windowsTheme != CurrentPacTheme)
            {
                CurrentPacTheme = windowsTheme;
                SetAppTheme();
            }
        }
    }
}
