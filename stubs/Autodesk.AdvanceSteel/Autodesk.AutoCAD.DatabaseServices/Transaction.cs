// Stand-in for the steel modelling library: Autodesk.AutoCAD.DatabaseServices.Transaction, with the members its callers use.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Transaction : global::System.IDisposable
    {
        public object GetObject(object p0, object p1) { return default; }
        public void Commit() { }
        public void Dispose() { }
    }
}
