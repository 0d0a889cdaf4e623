using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace SiteLinker
{
    /// <summary>
    /// A surface read from a site file: its points, the faces over them and its boundaries.
    /// </summary>
    public class SiteSurface
    {
        public SiteSurface(string name)
        {
            Name = name;
            Points = new List<XYZ>();
            Faces = new List<SiteFace>();
            Boundaries = new List<SiteBoundary>();
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public List<XYZ> Points { get; }
        public List<SiteFace> Faces { get; }
        public List<SiteBoundary> Boundaries { get; set; }
    }
}
