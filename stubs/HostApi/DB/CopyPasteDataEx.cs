// Stand-in for the host's API: CopyPasteDataEx, with the members the steel add-ins use.
namespace Autodesk.Revit.DB
{
    public class CopyPasteDataEx
    {
        public void RegisterPastedElement(global::Autodesk.Revit.DB.ElementId p0, global::Autodesk.Revit.DB.ElementId p1) { }
        public void RegisterPastedMaterial(global::Autodesk.Revit.DB.ElementId p0, global::Autodesk.Revit.DB.ElementId p1) { }
        public global::Autodesk.Revit.DB.PasteDbUtl PasteUtil { get; set; }
        public void AfterReplaceDummyParents(global::Autodesk.Revit.DB.Document p0) { }
        public void OnRemoveCutting() { }
        public object CopyDb { get; set; }
        public void InitOrigId2OrigHandle(global::Autodesk.Revit.DB.Document p0, global::System.Collections.Generic.IList<global::Autodesk.Revit.DB.ElementId> p1) { }
        public void InitOrigMatId2OrigUniqueId(global::Autodesk.Revit.DB.Document p0, global::System.Collections.Generic.IList<global::Autodesk.Revit.DB.ElementId> p1) { }
        public dynamic CopyPasteUidsMap { get; set; }
        public void RemapExtObjectIdForPastedElem(global::Autodesk.Revit.DB.Document p0) { }
        public void InitCopyHandle2PasteHandle(object p0) { }
    }
}
