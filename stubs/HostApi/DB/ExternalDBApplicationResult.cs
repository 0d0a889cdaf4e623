// Stand-in for the host's API: what a DB application's start-up returns.
namespace Autodesk.Revit.DB
{
    public enum ExternalDBApplicationResult
    {
        Failed = -1,
        Succeeded = 0,
        Cancelled = 1,
    }
}
