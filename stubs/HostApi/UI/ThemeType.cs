// Stand-in for the host's API: which theme changed.
namespace Autodesk.Revit.UI
{
    public enum ThemeType
    {
        CurrentTheme,
        CanvasTheme,
    }
}
