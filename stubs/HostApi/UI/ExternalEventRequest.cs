// Stand-in for the host's API: the host's answer to raising an external event.
namespace Autodesk.Revit.UI
{
    public enum ExternalEventRequest
    {
        Accepted,
        Pending,
        Denied,
        TimedOut,
    }
}
