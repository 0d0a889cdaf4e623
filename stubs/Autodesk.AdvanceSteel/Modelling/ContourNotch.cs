// Stand-in for the steel modelling library: what a contour cut of a plate or of a beam keeps: its polygon, normal, gap, corner radius and clips.
using System;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Geometry;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public abstract class ContourNotch : FeatureObject
    {
        private Polyline3d m_polygon = new Polyline3d();
        private double? m_upperClip;
        private double? m_lowerClip;

        protected ContourNotch() { }

        protected ContourNotch(Polyline3d polygon, Vector3d normal, Vector3d referenceDirection)
        {
            m_polygon = new Polyline3d(polygon.Vertices, polygon.VertexInformation, true, true);
            Normal = new Vector3d(normal);
            ReferenceDirection = new Vector3d(referenceDirection);
        }

        public Vector3d Normal { get; private set; } = Vector3d.kZAxis;
        public Vector3d ReferenceDirection { get; private set; } = Vector3d.kXAxis;
        public double Gap { get; set; }
        public double Radius { get; set; }
        public int BoringOut { get; set; }
        public eZClip ClipType => m_upperClip.HasValue ? (m_lowerClip.HasValue ? eZClip.kTopBottom : eZClip.kUpper) : (m_lowerClip.HasValue ? eZClip.kLower : eZClip.kNone);

        public void AddUpperClip(double depth) => m_upperClip = depth;
        public void AddLowerClip(double depth) => m_lowerClip = depth;
        public void DelUpperClip() => m_upperClip = null;
        public void DelLowerClip() => m_lowerClip = null;
        public double GetUpperClip() => m_upperClip ?? 0.0;
        public double GetLowerClip() => m_lowerClip ?? 0.0;

        public Polyline3d GetPolygon() => new Polyline3d(m_polygon.Vertices, m_polygon.VertexInformation, true, true);

        public void getContourPolygon(out Point3d[] vertices) => vertices = m_polygon.Vertices;
    }
}
