// Stand-in for the steel modelling library: Autodesk.SteelConnections.ASRvtGeomConversions.GeometryConversion, the conversions between the host's geometry (feet) and the steel model's (mm).
using System.Collections.Generic;
using System.Linq;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.Revit.DB;

namespace Autodesk.SteelConnections.ASRvtGeomConversions
{
    public static class GeometryConversion
    {
        private const double MillimetersPerFoot = 304.8;

        public static double ScaleToMM(double feet) => feet * MillimetersPerFoot;
        public static Point3d ScaleToMM(Point3d point) => point.ScaleToMM();
        public static XYZ ScaleToMM(XYZ feet) => feet * MillimetersPerFoot;
        public static XYZ ScaleToFeet(XYZ millimeters) => millimeters / MillimetersPerFoot;

        public static Point3d ToPoint(this XYZ point) => new Point3d(point.X, point.Y, point.Z);
        public static Vector3d ToVector(this XYZ vector) => new Vector3d(vector.X, vector.Y, vector.Z);
        public static XYZ ToXYZ(Point3d point) => new XYZ(point.x, point.y, point.z);
        public static XYZ ToXYZ(Vector3d vector) => new XYZ(vector.x, vector.y, vector.z);
        public static double ToDegrees(double radians) => radians * 180.0 / System.Math.PI;

        /// <summary>The transform as a steel coordinate system, its origin scaled to millimetres.</summary>
        public static Matrix3d ToMatrix3d(this Transform transform) =>
            new Matrix3d().SetCoordSystem(ScaleToMM(ToPoint(transform.Origin)), ToVector(transform.BasisX), ToVector(transform.BasisY), ToVector(transform.BasisZ));

        /// <summary>The start points of the curves as a polyline, scaled to millimetres when asked.</summary>
        public static Polyline3d ToPolyline(this CurveArray curves, bool scaleToMM)
        {
            var vertices = curves.Select(c => ToPoint(c.GetEndPoint(0))).Select(p => scaleToMM ? p.ScaleToMM() : p).ToArray();
            return new Polyline3d(vertices, null, true, true);
        }

        /// <summary>The closed loop of lines through the polyline's vertices, scaled to feet.</summary>
        public static CurveLoop ToCurveLoop(Polyline3d polyline)
        {
            var loop = new CurveLoop();
            var points = polyline.Vertices.Select(p => ScaleToFeet(ToXYZ(p))).ToList();
            for (int i = 0; i < points.Count; i++)
                loop.Append(Line.CreateBound(points[i], points[(i + 1) % points.Count]));
            return loop;
        }
    }
}
