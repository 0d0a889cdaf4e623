// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.DocumentManagement.DocumentAccess, with the members its callers use.
namespace Autodesk.AdvanceSteel.DocumentManagement
{
    public partial class DocumentAccess : global::System.IDisposable
    {
        public DocumentAccess() { }
        public DocumentAccess(global::Autodesk.AdvanceSteel.DocumentManagement.Document p0, bool p1, bool p2) { }
        public void Dispose() { }
        public DocumentAccess(global::Autodesk.AdvanceSteel.DocumentManagement.Document p0, bool p1) { }
        public void Commit() { }
        public void DiscardAllChanges() { }
    }
}
