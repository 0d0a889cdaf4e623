// Stand-in for the steel modelling library: Autodesk.AutoCAD.DatabaseServices.IdMapping, with the members its callers use.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class IdMapping
    {
        private readonly global::System.Collections.Generic.Dictionary<global::Autodesk.AutoCAD.DatabaseServices.ObjectId, global::Autodesk.AutoCAD.DatabaseServices.IdPair> m_pairs = new global::System.Collections.Generic.Dictionary<global::Autodesk.AutoCAD.DatabaseServices.ObjectId, global::Autodesk.AutoCAD.DatabaseServices.IdPair>();
        public bool Contains(global::Autodesk.AutoCAD.DatabaseServices.ObjectId id) => m_pairs.ContainsKey(id);
        public global::Autodesk.AutoCAD.DatabaseServices.IdPair this[global::Autodesk.AutoCAD.DatabaseServices.ObjectId p0] { get => m_pairs.TryGetValue(p0, out var pair) ? pair : null; set => m_pairs[p0] = value; }
    }
}
