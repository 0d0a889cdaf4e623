// Stand-in for the host's API: the host's user interface themes.
namespace Autodesk.Revit.UI
{
    public enum UITheme
    {
        Light,
        Dark,
    }
}
