// Stand-in for the host's API: where an element stands; moved, rotated and mirrored with it.
namespace Autodesk.Revit.DB
{
    public class Location
    {
        public virtual bool Move(XYZ translation) => Apply(Transform.CreateTranslation(translation));

        public virtual bool Rotate(Line axis, double angle) => Apply(Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin));

        /// <summary>Stand-in plumbing: applies a transform to the location; false when it has nothing to move.</summary>
        internal virtual bool Apply(Transform transform) => false;

        internal virtual Location CopyFor(Element owner) => new Location();

        internal virtual string Describe() => string.Empty;
    }
}
