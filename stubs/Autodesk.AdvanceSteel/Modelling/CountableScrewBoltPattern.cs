// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.CountableScrewBoltPattern, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class CountableScrewBoltPattern : global::Autodesk.AdvanceSteel.Modelling.ScrewBoltPattern
    {
        public object DrivingPassiveConstructionObject { get; set; }
        public int Nx { get; set; }
        public int Ny { get; set; }
        public global::Autodesk.AdvanceSteel.CADAccess.Matrix3d CS { get; set; }
        public void SetCS(global::Autodesk.AdvanceSteel.CADAccess.Matrix3d p0) { }
        public double Dx { get; set; }
        public double Dy { get; set; }
    }
}
