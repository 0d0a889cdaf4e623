// Stand-in for the host's API: what the user double-clicks, for which the options say what happens.
namespace Autodesk.Revit.UI
{
    public enum DoubleClickTarget
    {
        Family,
        ProjectBrowser,
    }
}
