// Stand-in for the host's API: PasteDbUtl, with the members the steel add-ins use.
namespace Autodesk.Revit.DB
{
    public class PasteDbUtl
    {
        public void OnReplaceDummyParents(global::Autodesk.Revit.DB.Document p0, global::Autodesk.Revit.DB.ElementId p1, bool p2, global::System.Collections.Generic.IDictionary<global::System.Guid, global::System.Guid> p3) { }
    }
}
