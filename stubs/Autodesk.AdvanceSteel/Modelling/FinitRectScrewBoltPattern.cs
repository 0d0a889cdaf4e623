// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.FinitRectScrewBoltPattern, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class FinitRectScrewBoltPattern : global::Autodesk.AdvanceSteel.Modelling.CountableScrewBoltPattern
    {
        public FinitRectScrewBoltPattern() { }
        public double Wx { get; set; }
        public double Wy { get; set; }
        public double Length { get; set; }
        public double Height { get; set; }
        public FinitRectScrewBoltPattern(global::Autodesk.AdvanceSteel.Geometry.Point3d p0, global::Autodesk.AdvanceSteel.Geometry.Point3d p1, global::Autodesk.AdvanceSteel.Geometry.Vector3d p2, object p3) { }
        public dynamic Dx { get; set; }
        public dynamic Dy { get; set; }
        public int Nx { get; set; }
        public int Ny { get; set; }
    }
}
