// Stand-in for the host's API: the host's dialog that picks the file to save to (answered as the open dialog is).
namespace Autodesk.Revit.UI
{
    public class FileSaveDialog : FileDialog
    {
        public FileSaveDialog(string filter) : base(filter, null) { }

        public string InitialFileName { get; set; }
    }
}
