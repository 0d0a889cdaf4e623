// Stand-in for the host's API: DocumentCreatedEventArgs, with the members the steel add-ins use.
namespace Autodesk.Revit.DB.Events
{
    public class DocumentCreatedEventArgs
    {
        public global::Autodesk.Revit.DB.Document Document { get; set; }
        public dynamic Status { get; set; }
    }
}
