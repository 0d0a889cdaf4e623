// Stand-in for the host's API: raised as the host closes, before its add-ins shut down.
namespace Autodesk.Revit.UI.Events
{
    public class ApplicationClosingEventArgs : Autodesk.Revit.DB.Events.RevitAPIEventArgs
    {
    }
}
