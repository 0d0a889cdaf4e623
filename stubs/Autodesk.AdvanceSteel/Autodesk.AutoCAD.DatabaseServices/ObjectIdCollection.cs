// Stand-in for the steel modelling library: Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection, with the members its callers use.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class ObjectIdCollection : global::System.Collections.Generic.IEnumerable<global::Autodesk.AutoCAD.DatabaseServices.ObjectId>
    {
        public void Add(global::Autodesk.AutoCAD.DatabaseServices.ObjectId p0) { }
        public int Count { get; set; }
        public global::System.Collections.Generic.IEnumerator<global::Autodesk.AutoCAD.DatabaseServices.ObjectId> GetEnumerator() { yield break; }
        global::System.Collections.IEnumerator global::System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
