// Stand-in for the host's API: raised before a document is opened.
namespace Autodesk.Revit.DB.Events
{
    public class DocumentOpeningEventArgs : RevitAPIEventArgs
    {
        public DocumentOpeningEventArgs(string pathName) { PathName = pathName; }

        public string PathName { get; }
    }
}
