// Stand-in for the host's API: the tabs of the project browser, one for each of its top folders.
namespace Autodesk.Revit.DB
{
    public enum ProjectBrowserTabType
    {
        Views = 0,
        Sheets = 1,
    }
}
