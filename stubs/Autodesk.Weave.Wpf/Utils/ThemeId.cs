// Stand-in for the maker's WPF design-system library: its themes.
namespace Autodesk.Weave.Wpf.Utils
{
    public enum ThemeId { Light, Dark }
}
