// Stand-in for the steel modelling library: a coordinate system (origin and axes), with its arithmetic.
using System;
using Autodesk.AdvanceSteel.Geometry;

namespace Autodesk.AdvanceSteel.CADAccess
{
    [Serializable]
    public class Matrix3d
    {
        private Point3d m_origin = Point3d.kOrigin;
        private Vector3d m_x = Vector3d.kXAxis, m_y = Vector3d.kYAxis, m_z = Vector3d.kZAxis;

        public static Matrix3d Identity => new Matrix3d();

        public static Matrix3d GetTranslation(Vector3d offset)
        {
            var m = new Matrix3d();
            m.m_origin = Point3d.kOrigin + offset;
            return m;
        }

        public void GetCoordSystem(out Point3d origin, out Vector3d xAxis, out Vector3d yAxis, out Vector3d zAxis)
        {
            origin = new Point3d(m_origin);
            xAxis = new Vector3d(m_x);
            yAxis = new Vector3d(m_y);
            zAxis = new Vector3d(m_z);
        }

        public Matrix3d SetCoordSystem(Point3d origin, Vector3d xAxis, Vector3d yAxis, Vector3d zAxis)
        {
            m_origin = new Point3d(origin);
            m_x = new Vector3d(xAxis);
            m_y = new Vector3d(yAxis);
            m_z = new Vector3d(zAxis);
            return this;
        }

        public Point3d Origin => new Point3d(m_origin);

        public Point3d OfPoint(Point3d p) => m_origin + (m_x * p.x + m_y * p.y + m_z * p.z);

        public Vector3d OfVector(Vector3d v) => m_x * v.x + m_y * v.y + m_z * v.z;
    }
}
