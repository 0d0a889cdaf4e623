// Stand-in for the host's API: a named position of the project (its shared coordinates). The document's active one
// places the project at its internal origin unless a run or a test moves it.
namespace Autodesk.Revit.DB
{
    public class ProjectLocation
    {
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
