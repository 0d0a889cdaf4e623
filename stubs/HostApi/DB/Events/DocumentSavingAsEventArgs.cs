// Stand-in for the host's API: DocumentSavingAsEventArgs, with the members the steel add-ins use.
namespace Autodesk.Revit.DB.Events
{
    public class DocumentSavingAsEventArgs
    {
        public Document Document { get; set; }
        public string PathName { get; set; }
        public bool IsSavingAsCentralFile { get; set; }
    }
}
