// Stand-in for the host's API: raised after a document has closed; only its id is left.
namespace Autodesk.Revit.DB.Events
{
    public class DocumentClosedEventArgs : System.EventArgs
    {
        public int DocumentId { get; set; }
    }
}
