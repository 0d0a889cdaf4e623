// Stand-in for the host's API: the options of the host's Save As dialog.
namespace Autodesk.Revit.UI
{
    public class UISaveAsOptions
    {
        public bool ShowOverwriteWarning { get; set; }
    }
}
