// Stand-in for the host's API: how an operation that raised a "-ed" event ended.
namespace Autodesk.Revit.DB.Events
{
    public enum RevitAPIEventStatus
    {
        Failed = -1,
        Succeeded = 0,
        Cancelled = 1,
    }
}
