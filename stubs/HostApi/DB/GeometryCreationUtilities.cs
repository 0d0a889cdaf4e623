// Stand-in for the host's API: makes solids from profiles.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static class GeometryCreationUtilities
    {
        /// <summary>The prism swept by a closed polygonal profile (the first loop) along a direction: its two caps and its sides.</summary>
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDirection, double extrusionDistance)
        {
            var bottom = profileLoops[0].Select(curve => curve.GetEndPoint(0)).ToList();
            var step = extrusionDirection.Normalize() * extrusionDistance;
            var top = bottom.Select(point => point + step).ToList();
            var solid = new Solid();
            // Faces point out of the prism: the profile's winding is turned so that the bottom's normal points against the sweep.
            var normal = XYZ.Zero;
            for (int i = 0; i < bottom.Count; i++) normal = normal + bottom[i].CrossProduct(bottom[(i + 1) % bottom.Count]);
            if (normal.DotProduct(step) > 0) { bottom.Reverse(); top.Reverse(); }
            solid.Faces.Append(new PlanarFace(bottom));
            solid.Faces.Append(new PlanarFace(Enumerable.Reverse(top).ToList()));
            for (int i = 0; i < bottom.Count; i++)
            {
                int j = (i + 1) % bottom.Count;
                solid.Faces.Append(new PlanarFace(new List<XYZ> { bottom[j], bottom[i], top[i], top[j] }));
                solid.Edges.Append(new Edge(Line.CreateBound(bottom[i], bottom[j])));
                solid.Edges.Append(new Edge(Line.CreateBound(top[i], top[j])));
                solid.Edges.Append(new Edge(Line.CreateBound(bottom[i], top[i])));
            }
            solid.Volume = System.Math.Abs(normal.DotProduct(step)) / 2;
            return solid;
        }
    }
}
