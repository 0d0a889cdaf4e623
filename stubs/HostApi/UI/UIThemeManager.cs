// Stand-in for the host's API: the theme the host's user interface shows.
namespace Autodesk.Revit.UI
{
    public static class UIThemeManager
    {
        /// <summary>Light unless a run or a test sets another.</summary>
        public static UITheme CurrentTheme { get; set; } = UITheme.Light;
    }
}
