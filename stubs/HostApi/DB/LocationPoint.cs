// Stand-in for the host's API: an element placed at a point with a rotation (and, for a mirrored element, a reflection).
using System;

namespace Autodesk.Revit.DB
{
    public class LocationPoint : Location
    {
        public LocationPoint(XYZ point) : this(Transform.CreateTranslation(point)) { }

        /// <summary>Stand-in plumbing: a location with a full placement (rotation and reflection included).</summary>
        public LocationPoint(Transform placement)
        {
            Placement = placement;
        }

        /// <summary>Stand-in plumbing: the element's full placement.</summary>
        public Transform Placement { get; private set; }

        public XYZ Point
        {
            get => Placement.Origin;
            set => Placement = new Transform(Placement) { Origin = value };
        }

        /// <summary>The angle of the element's X direction about the Z axis, in radians from 0 to 2π.</summary>
        public double Rotation
        {
            get
            {
                var angle = Math.Atan2(Placement.BasisX.Y, Placement.BasisX.X);
                if (Math.Abs(angle) <= XYZ.Tolerance)
                {
                    return 0.0;
                }
                return angle < 0.0 ? angle + 2.0 * Math.PI : angle;
            }
        }

        internal override bool Apply(Transform transform)
        {
            Placement = transform * Placement;
            return true;
        }

        internal override Location CopyFor(Element owner) => new LocationPoint(new Transform(Placement));

        internal override string Describe() => $"{Placement.Origin}{Placement.BasisX}{Placement.BasisY}{Placement.BasisZ}";
    }
}
