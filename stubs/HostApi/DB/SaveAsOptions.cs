// Stand-in for the host's API: the options of saving a document under another name.
namespace Autodesk.Revit.DB
{
    public class SaveAsOptions
    {
        public bool OverwriteExistingFile { get; set; }
    }
}
