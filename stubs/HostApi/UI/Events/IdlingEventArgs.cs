// Stand-in for the host's API: raised when the host is idle, between the user's actions.
namespace Autodesk.Revit.UI.Events
{
    public class IdlingEventArgs : Autodesk.Revit.DB.Events.RevitAPIEventArgs
    {
    }
}
