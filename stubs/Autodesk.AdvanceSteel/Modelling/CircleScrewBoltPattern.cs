// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.CircleScrewBoltPattern, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class CircleScrewBoltPattern : global::Autodesk.AdvanceSteel.Modelling.ScrewBoltPattern
    {
        public CircleScrewBoltPattern() { }
        public double Radius { get; set; }
        public global::Autodesk.AdvanceSteel.CADAccess.Matrix3d CS { get; set; }
        public void SetCS(global::Autodesk.AdvanceSteel.CADAccess.Matrix3d p0) { }
        public object DrivingPassiveConstructionObject { get; set; }
        public CircleScrewBoltPattern(object p0, global::Autodesk.AdvanceSteel.Geometry.Vector3d p1, object p2) { }
        public int NumberOfScrews { get; set; }
    }
}
