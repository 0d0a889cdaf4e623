// Stand-in for the host's API: RevitLinkInstance, with the members the steel add-ins use.
namespace Autodesk.Revit.DB
{
    public class RevitLinkInstance
    {
        public global::Autodesk.Revit.DB.Document GetLinkDocument() { return default; }
        public global::Autodesk.Revit.DB.ElementId Id { get; set; }
    }
}
