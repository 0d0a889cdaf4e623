using System.Collections.Generic;
using System.Linq;

namespace SiteLinker
{
    /// <summary>
    /// A face given as indices into its surface's Points list; LandXML faces always have three.
    /// </summary>
    public class SiteFace
    {
        private bool m_Invisible = false;
        public List<int> Indices { get; set; }

        // This is determined by wthether or not we have this face information in the LandXML file
        public bool Invisible
        {
            get { return m_Invisible; }
            set { m_Invisible = value; }
        }

        /// <summary>
        /// default constructor used when the points are read from LMV packages
        /// </summary>
        public SiteFace()
        {
            Indices = new List<int>();
        }

        /// <summary>
        /// constructor used when the points are read from LandXML files
        /// </summary>
        /// <param name="vertex1"></param>
        /// <param name="vertex2"></param>
        /// <param name="vertex3"></param>
        public SiteFace(int vertex1, int vertex2, int vertex3)
        {
            Indices = new List<int>();
            Indices.Add(vertex1);
            Indices.Add(vertex2);
            Indices.Add(vertex3);
        }
    }
}
