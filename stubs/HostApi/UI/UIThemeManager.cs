// Stand-in for the host's API: the theme the host's user interface shows.
namespace Autodesk.Revit.UI
{
    public static class UIThemeManager
    {
        /// <summary>Light unless a run or a test sets another.</summary>
        public static UITheme CurrentTheme { get; set; } = UITheme.Light;

        /// <summary>The background of the host's panes in the current theme.</summary>
        public static Autodesk.Revit.DB.Color GetCurrentFrameBackgroundColor() =>
            CurrentTheme == UITheme.Dark ? new Autodesk.Revit.DB.Color(59, 68, 83) : new Autodesk.Revit.DB.Color(245, 245, 245);
    }
}
