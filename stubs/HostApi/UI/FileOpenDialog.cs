// Stand-in for the host's API: the host's dialog that opens one file.
namespace Autodesk.Revit.UI
{
    public class FileOpenDialog : FileDialog
    {
        public FileOpenDialog(string filter) : base(filter, null) { }

        public FileOpenDialog(string filter, string initialFolder) : base(filter, initialFolder) { }
    }
}
