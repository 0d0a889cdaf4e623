// Stand-in for the host's API: one snap request (the view, the cursor point, the snappers asking), and the snaps the
// servers add to it.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExternalService
{
    public class SnappingServiceData
    {
        /// <summary>Stand-in plumbing: the host asks for the snaps near a point of a view.</summary>
        public SnappingServiceData(View view, XYZ inPoint, SnappingServers snappingServers)
        {
            DBView = view;
            InPoint = inPoint;
            SnappingServers = snappingServers;
        }

        public View DBView { get; }
        public XYZ InPoint { get; }
        public SnappingServers SnappingServers { get; }

        /// <summary>The point on the view's page: the view's plane has no offset here, so the point dropped onto it.</summary>
        public XYZ GetLocalToPage(XYZ point) => new XYZ(point.X, point.Y, 0);

        /// <summary>Stand-in plumbing: the snaps added, as (element, kind, points).</summary>
        public List<(ElementId elementId, string kind, IList<XYZ> points)> Snaps { get; } = new List<(ElementId, string, IList<XYZ>)>();

        /// <summary>Lines between each pair of points (a strip when connected).</summary>
        public void AddBoundedLineSnaps(IList<XYZ> points, bool connected, ElementId elementId) =>
            Snaps.Add((elementId, connected ? "polyline" : "lines", points.ToList()));

        public void AddPointSnaps(IList<XYZ> points, ElementId elementId) => Snaps.Add((elementId, "points", points.ToList()));
    }
}
