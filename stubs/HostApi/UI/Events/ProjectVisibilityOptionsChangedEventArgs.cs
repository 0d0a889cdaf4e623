// Stand-in for the host's API: raised after the user changed the host's project visibility options.
namespace Autodesk.Revit.UI.Events
{
    public class ProjectVisibilityOptionsChangedEventArgs : Autodesk.Revit.DB.Events.RevitAPIEventArgs
    {
    }
}
