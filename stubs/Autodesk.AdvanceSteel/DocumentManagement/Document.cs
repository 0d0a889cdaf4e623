// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.DocumentManagement.Document, with the members its callers use.
namespace Autodesk.AdvanceSteel.DocumentManagement
{
    public partial class Document : global::System.IDisposable
    {
        public global::Autodesk.AutoCAD.DatabaseServices.Database CurrentCADDatabase { get; set; }
        public global::Autodesk.AdvanceSteel.DocumentManagement.OpenDatabase CurrentDatabase { get; set; }
        public dynamic Databases { get; set; }
        public void Dispose() { }
    }
}
