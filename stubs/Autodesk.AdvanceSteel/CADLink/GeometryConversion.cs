// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.CADLink.GeometryConversion, the link library's conversions of host geometry (feet) to steel geometry (mm).
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.Revit.DB;
using Conversions = Autodesk.SteelConnections.ASRvtGeomConversions.GeometryConversion;

namespace Autodesk.AdvanceSteel.CADLink
{
    public static class GeometryConversion
    {
        public static Point3d ToPoint(XYZ point) => Conversions.ToPoint(point);
        public static Vector3d ToVector(XYZ vector) => Conversions.ToVector(vector);
        public static double ScaleToMM(double feet) => Conversions.ScaleToMM(feet);
        public static Point3d ScaleToMM(Point3d point) => Conversions.ScaleToMM(point);
        public static Polyline3d ToPolyline(CurveArray curves, bool scaleToMM) => Conversions.ToPolyline(curves, scaleToMM);
    }
}
