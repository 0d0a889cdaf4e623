// Stand-in for the host's API: the base of the arguments of the events the host raises after something happened in a document.
namespace Autodesk.Revit.DB.Events
{
    public class RevitAPIPostDocEventArgs : RevitAPIEventArgs
    {
        public RevitAPIPostDocEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }
}
