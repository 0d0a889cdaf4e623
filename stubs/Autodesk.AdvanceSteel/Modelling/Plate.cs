// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.Plate, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class Plate : global::Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement
    {
        public Plate() { }
        public double Thickness { get; set; }
        public void GetEdgeAndVertex(object p0, out int p1, out int p2) { p1 = default; p2 = default; }
        public void AddFeature(object p0) { }
        public dynamic GetOuterContour(global::Autodesk.AdvanceSteel.CADAccess.Matrix3d p0, bool p1, bool p2, object p3) { return default; }
        public dynamic DefinitionPlane { get; set; }
        public global::Autodesk.AdvanceSteel.Geometry.Vector3d PlateNormal { get; set; }
        public void TransformBy(object p0) { }
        public object DrivingPassiveConstructionObject { get; set; }
        public bool SetOuterContour(global::Autodesk.AdvanceSteel.Geometry.Polyline3d p0, out global::System.Collections.Generic.IEnumerable<global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId> p1, out global::System.Collections.Generic.IEnumerable<global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId> p2) { p1 = default; p2 = default; return true; }
        public Plate(global::Autodesk.AdvanceSteel.Geometry.Plane p0, object p1) { }
        public string Material { get; set; }
        public dynamic GetUniqueId() { return default; }
        public void GetBaseContourPolygon(double p0, out global::Autodesk.AdvanceSteel.Geometry.Polyline3d p1) { p1 = default; }
        public double Portioning { get; set; }
        public global::Autodesk.AdvanceSteel.Geometry.Polyline3d GetOuterContour(global::Autodesk.AdvanceSteel.CADAccess.Matrix3d p0) { return default; }
        public void DelFeature(global::Autodesk.AdvanceSteel.Modelling.PlateContourNotch p0) { }
    }
}
