// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.BeamMultiContourNotch, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class BeamMultiContourNotch : global::Autodesk.AdvanceSteel.ConstructionTypes.FeatureObject
    {
        public BeamMultiContourNotch() { }
        public BeamMultiContourNotch(global::Autodesk.AdvanceSteel.Modelling.Beam p0, object p1, global::Autodesk.AdvanceSteel.Geometry.Polyline3d p2, global::Autodesk.AdvanceSteel.Geometry.Vector3d p3, global::Autodesk.AdvanceSteel.Geometry.Vector3d p4) { }
        public double Gap { get; set; }
        public void AddUpperClip(double p0) { }
        public void AddLowerClip(double p0) { }
        public double Radius { get; set; }
        public int BoringOut { get; set; }
        public void DelUpperClip() { }
        public void DelLowerClip() { }
        public double GetUpperClip() { return default; }
        public double GetLowerClip() { return default; }
        public global::Autodesk.AdvanceSteel.Geometry.Polyline3d GetPolygon() { return default; }
        public void getContourPolygon(out global::Autodesk.AdvanceSteel.Geometry.Point3d[] p0) { p0 = default; }
        public dynamic Normal { get; set; }
        public dynamic GetOwner() { return default; }
        public global::Autodesk.AdvanceSteel.Modelling.eZClip ClipType { get; set; }
        public object DrivingPassiveConstructionObject { get; set; }
        public dynamic GetObjectId() { return default; }
    }
}
