// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.BoltPattern, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class BoltPattern : global::Autodesk.AdvanceSteel.Modelling.Connector
    {
        public void GetConnectedObjects(out global::System.Collections.Generic.IEnumerable<global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId> p0, object p1) { p0 = default; }
        public global::Autodesk.AdvanceSteel.Geometry.Point3d Center { get; set; }
        public global::Autodesk.AdvanceSteel.Geometry.Vector3d XDirection { get; set; }
        public global::Autodesk.AdvanceSteel.Geometry.Vector3d YDirection { get; set; }
        public global::Autodesk.AdvanceSteel.Geometry.Vector3d Normal { get; set; }
        public bool IsInverted { get; set; }
        public dynamic BoltNormal { get; set; }
    }
}
