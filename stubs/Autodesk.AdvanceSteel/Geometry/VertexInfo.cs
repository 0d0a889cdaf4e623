// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Geometry.VertexInfo, with the members its callers use.
namespace Autodesk.AdvanceSteel.Geometry
{
    public partial class VertexInfo
    {
        public VertexInfo() { }
        public dynamic Type { get; set; }
        public double Radius { get; set; }
        public dynamic Center { get; set; }
        public dynamic Normal { get; set; }
        public enum VertexInfoType
        {
            Invalid,
            Arc,
            BordesBulgeCenter,
        }
        public static global::Autodesk.AdvanceSteel.Geometry.VertexInfo kNone { get; set; }
        public VertexInfo(double p0, global::Autodesk.AdvanceSteel.Geometry.Point3d p1, global::Autodesk.AdvanceSteel.Geometry.Vector3d p2) { }
    }
}
