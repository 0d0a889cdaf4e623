// Stand-in for the host's API: raised once the host has started every add-in and configured the extended API.
namespace Autodesk.Revit.DB.Events
{
    public class ApplicationInitializedEventArgs : RevitAPIEventArgs
    {
    }
}
