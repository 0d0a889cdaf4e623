// Stand-in for the steel modelling library: what a polyline's segment from a vertex is: straight, or an arc (its radius, center and normal).
using System;

namespace Autodesk.AdvanceSteel.Geometry
{
    [Serializable]
    public class VertexInfo
    {
        public enum VertexInfoType
        {
            Invalid,
            Arc,
            BordesBulgeCenter,
        }

        public VertexInfo() { }

        public VertexInfo(double radius, Point3d center, Vector3d normal)
        {
            Type = VertexInfoType.BordesBulgeCenter;
            Radius = radius;
            Center = new Point3d(center);
            Normal = new Vector3d(normal);
        }

        /// <summary>A straight segment.</summary>
        public static VertexInfo kNone => new VertexInfo();

        public VertexInfoType Type { get; set; } = VertexInfoType.Invalid;
        public double Radius { get; set; }
        public Point3d Center { get; set; }
        public Vector3d Normal { get; set; }
    }
}
