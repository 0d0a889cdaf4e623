using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace SiteLinker
{
    /// <summary>
    /// A boundary polyline read from the file, with its type and edge-trim flag.
    /// </summary>
    public class SiteBoundary
    {
        private List<XYZ> m_PointList;
        private BoundaryType m_BoundaryType;
        private bool m_EdgeTrim;

        public SiteBoundary(BoundaryType boundaryType, bool edgeTrim)
        {
            m_BoundaryType = boundaryType;
            m_EdgeTrim = edgeTrim;
            m_PointList = new List<XYZ>();
        }

        /// <summary>
        /// Calculate the corresponding indeces of the boundary points
        /// in the point list of site surface
        /// </summary>
        /// <param name="allPoints">all the points in site Surface, warning: should be all points in the surface</param>
        /// <returns></returns>
        public List<int> GetBoundaryIndecs(List<XYZ> allPoints)
        {
            List<int> boundaryIndecs = new List<int>();
            foreach (XYZ pt in PointList)
            {
                for (int i = 0; i < allPoints.Count; i++)
                {
                    if (allPoints[i].IsAlmostEqualIn2D(pt))
                    {
                        boundaryIndecs.Add(i);
                    }
                }
            }
            return boundaryIndecs;
        }

        #region Properties
        public BoundaryType SurfaceBoundaryType
        {
            get { return m_BoundaryType; }
        }

        public bool EdgeTrim
        {
            get { return m_EdgeTrim; }
        }

        public List<XYZ> PointList
        {
            get { return m_PointList; }
        }
        #endregion Properties
    }
}
