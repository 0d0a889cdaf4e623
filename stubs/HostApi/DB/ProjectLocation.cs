// Stand-in for the host's API: a named position of the project (its shared coordinates). The document's active one
// places the project at its internal origin unless a run or a test moves it.
namespace Autodesk.Revit.DB
{
    public class ProjectLocation : Element
    {
        private SiteLocation m_site;

        public ProjectLocation() : base(null)
        {
        }

        public ProjectLocation(Document document) : base(document)
        {
        }

        /// <summary>A new named position of the site, in the document.</summary>
        public static ProjectLocation Create(Document document, ElementId siteLocationId, string name)
        {
            var location = new ProjectLocation(document) { Name = name };
            location.ParameterStore["SiteLocationId"] = siteLocationId;
            document.AddElement(location);
            return location;
        }

        /// <summary>The site of this position (the document's plain site when it names none).</summary>
        public SiteLocation GetSiteLocation() =>
            (Document != null ? Document.GetElement(LookupParameter("SiteLocationId")?.AsElementId() ?? ElementId.InvalidElementId) as SiteLocation : null)
            ?? m_site ?? (m_site = new SiteLocation(Document));

        /// <summary>
        /// Places the link's local point at the grid point of the projected coordinate system: a rotation by the angle about Z, the
        /// grid scaled to the local lengths, then the move.
        /// </summary>
        public void SetProjectedSpaceToLocalTrf(string coordinateSystem, XYZ localPoint, double localScale, XYZ gridPoint, double angle, double gridScale)
        {
            var rotation = Transform.CreateRotation(XYZ.BasisZ, angle);
            rotation.Origin = gridPoint * (localScale / gridScale) - rotation.OfVector(localPoint);
            TotalTransform = rotation;
            ParameterStore["CoordinateSystem"] = coordinateSystem;
            ParameterStore["Origin"] = $"{rotation.Origin.X:0.###}, {rotation.Origin.Y:0.###}, {rotation.Origin.Z:0.###}";
        }
        /// <summary>Stand-in plumbing: the transform from the project's internal origin to its shared coordinates.</summary>
        public Transform TotalTransform { get; set; } = Transform.Identity;

        public Transform GetTotalTransform() => new Transform(TotalTransform);

        public Transform GetTransform() => GetTotalTransform();

        /// <summary>Places the project's point at the position in shared coordinates: a rotation by the angle about Z, then the move.</summary>
        public void SetProjectPosition(XYZ point, ProjectPosition position)
        {
            var rotation = Transform.CreateRotation(XYZ.BasisZ, position.Angle);
            rotation.Origin = new XYZ(position.EastWest, position.NorthSouth, position.Elevation) - rotation.OfVector(point);
            TotalTransform = rotation;
        }
    }
}
