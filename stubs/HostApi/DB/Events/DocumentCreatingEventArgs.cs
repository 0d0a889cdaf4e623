// Stand-in for the host's API: DocumentCreatingEventArgs, with the members the steel add-ins use.
namespace Autodesk.Revit.DB.Events
{
    public class DocumentCreatingEventArgs
    {
    }
}
