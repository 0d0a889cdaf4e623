// Stand-in for the host's API: the data of one linked topography surface: its name, points (internal units) and triangles (point indices).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Architecture
{
    public class ToposurfaceData
    {
        public ToposurfaceData(string name, IList<XYZ> points, IList<IList<int>> faces)
        {
            Name = name;
            Points = points;
            Faces = faces;
        }

        public string Name { get; }
        public IList<XYZ> Points { get; }
        public IList<IList<int>> Faces { get; }

        /// <summary>Stand-in plumbing: a toposolid can be made of it: three points or more, and faces of three points that it has.</summary>
        public bool IsValid => Points.Count >= 3 && Faces.All(f => f.Count == 3 && f.All(i => i >= 0 && i < Points.Count));
    }
}
