// Stand-in for the host's API: DocumentSavingAsEventArgs, with the members the steel add-ins use.
namespace Autodesk.Revit.DB.Events
{
    public class DocumentSavingAsEventArgs
    {
    }
}
