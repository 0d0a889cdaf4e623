// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.DocumentManagement.DocumentManager, with the members its callers use.
namespace Autodesk.AdvanceSteel.DocumentManagement
{
    public partial class DocumentManager
    {
        public static global::Autodesk.AdvanceSteel.DocumentManagement.Document GetCurrentDocument() { return default; }
        public static void DestroyDatabase(global::Autodesk.AutoCAD.DatabaseServices.Database p0) { }
        public static global::System.Collections.Generic.List<global::Autodesk.AdvanceSteel.DocumentManagement.Document> GetAllDocuments() { return new global::System.Collections.Generic.List<global::Autodesk.AdvanceSteel.DocumentManagement.Document>(); }
        public static void SetCurrentDocument(global::Autodesk.AdvanceSteel.DocumentManagement.Document p0) { }
        public static dynamic GetCurrentDatabase() { return default; }
    }
}
