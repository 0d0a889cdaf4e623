// Stand-in for the host's API: raised after the user changed the host's user interface options.
namespace Autodesk.Revit.UI.Events
{
    public class UserInterfaceOptionsChangedEventArgs : Autodesk.Revit.DB.Events.RevitAPIEventArgs
    {
    }
}
