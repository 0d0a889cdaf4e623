/*
 * Geometry helpers for mesh triangles: per-axis vertex extents and a quick bounding-box overlap
 * test built on them, plus a shortcut that turns a Line into a FreeFormCurve. CanIntersectTriangle
 * reads the extents through GetMinCoordinate and GetMaxCoordinate, so all three must agree on the
 * same vertex data.
 */
#nullable enable
using Autodesk.Revit.DB;

namespace FreeFormRebar
{
    public static class MeshTriangleUtils
    {
        /// <summary>
        /// Delegates to FreeFormCurve.CreateBound with the line unchanged.
        /// </summary>
        public static FreeFormCurve GetFreeFormLine(this Line line)
        {
            return FreeFormCurve.CreateBound(line);
        }

        /// <summary>
        /// Returns false as soon as the triangles' extents are separated on X, Y or Z. True only
        /// means the axis-aligned boxes overlap or touch, not that the triangles meet; for example
        /// X ranges [0,1] and [2,3] give 1 &lt; 2, so false.
        /// </summary>
        public static bool CanIntersectTriangle(this MeshTriangle triangle, MeshTriangle triangle1)
        {
            if (triangle.GetMinCoordinate(Axis.X) > triangle1.GetMaxCoordinate(Axis.X) || triangle.GetMaxCoordinate(Axis.X) < triangle1.GetMinCoordinate(Axis.X))
                return false;
            if (triangle.GetMinCoordinate(Axis.Y) > triangle1.GetMaxCoordinate(Axis.Y) || triangle.GetMaxCoordinate(Axis.Y) < triangle1.GetMinCoordinate(Axis.Y))
                return false;
            if (triangle.GetMinCoordinate(Axis.Z) > triangle1.GetMaxCoordinate(Axis.Z) || triangle.GetMaxCoordinate(Axis.Z) < triangle1.GetMinCoordinate(Axis.Z))
                return false;
            return true;
        }

        /// <summary>
        /// Smallest coordinate of the three vertices on the given axis, from chained pairwise Min;
        /// any other axis value returns 0.0.
        /// </summary>
        public static double GetMinCoordinate(this MeshTriangle triangle, Axis axis)
        {
            switch (axis)
            {
                case Axis.X:
                    return (triangle.get_Vertex(0).X.Min(triangle.get_Vertex(1).X)).Min(triangle.get_Vertex(2).X);
                case Axis.Y:
                    return (triangle.get_Vertex(0).Y.Min(triangle.get_Vertex(1).Y)).Min(triangle.get_Vertex(2).Y);
                case Axis.Z:
                    return (triangle.get_Vertex(0).Z.Min(triangle.get_Vertex(1).Z)).Min(triangle.get_Vertex(2).Z);
                default:
                    return 0.0;
            }
        }

        /// <summary>
        /// Largest coordinate of the three vertices on the given axis; any other axis value returns
        /// double.MaxValue.
        /// </summary>
        public static double GetMaxCoordinate(this MeshTriangle triangle, Axis axis)
        {
            switch (axis)
            {
                case Axis.X:
                    return (triangle.get_Vertex(0).X.Max(triangle.get_Vertex(1).X)).Max(triangle.get_Vertex(2).X);
                case Axis.Y:
                    return (triangle.get_Vertex(0).Y.Max(triangle.get_Vertex(1).Y)).Max(triangle.get_Vertex(2).Y);
                case Axis.Z:
                    return (triangle.get_Vertex(0).Z.Max(triangle.get_Vertex(1).Z)).Max(triangle.get_Vertex(2).Z);
                default:
                    return double.MaxValue;
            }
        }
    }
}
