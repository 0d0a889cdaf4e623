// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.AnchorPattern, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class AnchorPattern : global::Autodesk.AdvanceSteel.Modelling.ScrewBoltPattern
    {
        public AnchorPattern() { }
        public dynamic ArrangerType { get; set; }
        public dynamic BoundedSide { get; set; }
        public int NumberOfScrews { get; set; }
        public double Radius { get; set; }
        public int Nx { get; set; }
        public int Ny { get; set; }
        public global::Autodesk.AdvanceSteel.CADAccess.Matrix3d CS { get; set; }
        public void SetArrangerLength(double p0) { }
        public void SetArrangerHeight(double p0) { }
        public double Dx { get; set; }
        public double Wx { get; set; }
        public double Dy { get; set; }
        public double Wy { get; set; }
        public void SetCS(global::Autodesk.AdvanceSteel.CADAccess.Matrix3d p0) { }
        public AnchorPattern(object p0, global::Autodesk.AdvanceSteel.Geometry.Vector3d p1, object p2) { }
        public void SetNumberOfScrews(int p0) { }
        public AnchorPattern(global::Autodesk.AdvanceSteel.Geometry.Point3d p0, global::Autodesk.AdvanceSteel.Geometry.Point3d p1, global::Autodesk.AdvanceSteel.Geometry.Vector3d p2, object p3) { }
        public void WriteToDb() { }
        public void Connect(global::Autodesk.AdvanceSteel.CADAccess.FilerObject[] p0) { }
        public dynamic OrientationType { get; set; }
        public string Standard { get; set; }
        public string Grade { get; set; }
        public string Assembly { get; set; }
        public double ScrewDiameter { get; set; }
        public double ScrewLength { get; set; }
        public dynamic GetUniqueId() { return default; }
        public global::Autodesk.AdvanceSteel.Geometry.Point3d Center { get; set; }
        public global::Autodesk.AdvanceSteel.Geometry.Vector3d XDirection { get; set; }
        public global::Autodesk.AdvanceSteel.Geometry.Vector3d YDirection { get; set; }
        public global::Autodesk.AdvanceSteel.Geometry.Vector3d Normal { get; set; }
        public enum eOrientationType
        {
            kVertical,
        }
        public enum eBoundedSide
        {
            kUpSide,
        }
    }
}
