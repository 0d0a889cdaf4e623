// Stand-in for the host's API: what a print covers: the current window, its visible part, or the selected views and sheets.
namespace Autodesk.Revit.DB
{
    public enum PrintRange
    {
        Current,
        Visible,
        Select,
    }
}
