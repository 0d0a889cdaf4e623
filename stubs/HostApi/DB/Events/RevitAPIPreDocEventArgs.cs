// Stand-in for the host's API: the base of the arguments of the events the host raises before something happens in a document.
namespace Autodesk.Revit.DB.Events
{
    public class RevitAPIPreDocEventArgs : RevitAPIEventArgs
    {
        public RevitAPIPreDocEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }
}
