// Stand-in for the maker's WPF design-system library: the theme an element and its children are drawn in (an attached property).
using System.Windows;
using Autodesk.Weave.Wpf.Utils;

namespace Autodesk.Weave.Wpf.ElementProperties
{
    public static class FrameworkElementProperties
    {
        public static readonly DependencyProperty WeaveThemeProperty = DependencyProperty.RegisterAttached(
            "WeaveTheme", typeof(ThemeId), typeof(FrameworkElementProperties), new FrameworkPropertyMetadata(ThemeId.Light, FrameworkPropertyMetadataOptions.Inherits));

        public static void SetWeaveTheme(FrameworkElement element, ThemeId theme) => element.SetValue(WeaveThemeProperty, theme);

        public static ThemeId GetWeaveTheme(FrameworkElement element) => (ThemeId)element.GetValue(WeaveThemeProperty);
    }
}
