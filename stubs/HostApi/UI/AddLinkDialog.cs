// Stand-in for the host's API: the host's dialog that picks the file of a new link and how its instance is placed.
namespace Autodesk.Revit.UI
{
    public class AddLinkDialog : FileDialog
    {
        public AddLinkDialog(string filter, string initialFolder) : base(filter, initialFolder) { }

        /// <summary>How the instance is placed; the dialog's default is its first choice, by shared coordinates.</summary>
        public int Positioning { get; set; }
    }
}
