// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.SortPointsByDir, orders points by their position along a direction.
using System.Collections.Generic;
using Autodesk.AdvanceSteel.Geometry;

namespace Autodesk.AdvanceSteel.Modelling
{
    public class SortPointsByDir : IComparer<Point3d>
    {
        private readonly Vector3d m_direction;

        public SortPointsByDir(Vector3d direction)
        {
            m_direction = direction;
        }

        public int Compare(Point3d a, Point3d b) => (a.x * m_direction.x + a.y * m_direction.y + a.z * m_direction.z).CompareTo(b.x * m_direction.x + b.y * m_direction.y + b.z * m_direction.z);
    }
}
