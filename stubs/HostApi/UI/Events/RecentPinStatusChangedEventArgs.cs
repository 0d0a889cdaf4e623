// Stand-in for the host's API: raised after the user changed the host's recent pin status.
namespace Autodesk.Revit.UI.Events
{
    public class RecentPinStatusChangedEventArgs : Autodesk.Revit.DB.Events.RevitAPIEventArgs
    {
    }
}
