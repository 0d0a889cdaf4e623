// Stand-in for the host's API: a bounded face of a solid.
namespace Autodesk.Revit.DB
{
    public abstract class Face : GeometryObject
    {
        /// <summary>The reference to the face in its element; null for a face of a solid that no element holds.</summary>
        public Reference Reference { get; set; }

        public abstract EdgeArrayArray EdgeLoops { get; }
        public abstract XYZ ComputeNormal(UV point);
        public abstract XYZ Evaluate(UV point);
        /// <summary>The point of the face closest to the point; null when the point's projection falls outside the face.</summary>
        public abstract IntersectionResult Project(XYZ point);
        public abstract SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results);
        public abstract FaceIntersectionFaceResult Intersect(Face face, out Curve result);
        public abstract Mesh Triangulate();
        public abstract Plane GetSurface();

        /// <summary>The face's edge loops as curve loops.</summary>
        public System.Collections.Generic.IList<CurveLoop> GetEdgesAsCurveLoops()
        {
            var loops = new System.Collections.Generic.List<CurveLoop>();
            foreach (EdgeArray edges in EdgeLoops)
            {
                var loop = new CurveLoop();
                foreach (var edge in edges) loop.Append(edge.AsCurve());
                loops.Add(loop);
            }
            return loops;
        }
    }
}
