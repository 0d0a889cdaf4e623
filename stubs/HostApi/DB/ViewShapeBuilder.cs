// Stand-in for the host's API: gathers the curves and points of a direct shape's view-specific geometry.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ViewShapeBuilder
    {
        public ViewShapeBuilder(DirectShapeTargetViewType targetViewType)
        {
            TargetViewType = targetViewType;
        }

        public DirectShapeTargetViewType TargetViewType { get; }

        /// <summary>Stand-in plumbing: the geometry added so far.</summary>
        public IList<GeometryObject> Geometry { get; } = new List<GeometryObject>();

        public void AddCurve(Curve curve) => Geometry.Add(curve);

        public void AddPoint(Point point) => Geometry.Add(point);
    }
}
