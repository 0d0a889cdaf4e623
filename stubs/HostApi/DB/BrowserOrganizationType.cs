// Stand-in for the host's API: what a project browser organization orders, sheets or views.
namespace Autodesk.Revit.DB
{
    public enum BrowserOrganizationType
    {
        Views,
        Sheets,
        Schedules,
    }
}
