// Stand-in for the steel modelling library: a beam, its system line from start to end point, its profile and placement, and the geometry its callers need.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Geometry;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class Beam : MainAlias
    {
        private readonly Dictionary<eTag, Tuple<Point3d, eSide>> m_tags = new Dictionary<eTag, Tuple<Point3d, eSide>>();
        private Point3d m_start = Point3d.kOrigin;
        private Point3d m_end = new Point3d(1000, 0, 0);
        private ProfileType m_profile = new ProfileType();

        public enum eEnd
        {
            kStart,
            kUnknown,
            kEnd,
            kReferenceEnd,
            kLeft,
            kRight,
        }

        public enum eSide
        {
            kOver,
            kUnder,
        }

        public enum eTag
        {
            kTagEnd,
        }

        public enum eRefAxis
        {
            kMidMid,
        }

        public Beam() { }

        /// <summary>A beam of the profile from the start point to the end point.</summary>
        public Beam(ProfileType profile, Point3d start, Point3d end)
        {
            m_profile = profile ?? new ProfileType();
            m_start = new Point3d(start);
            m_end = new Point3d(end);
        }

        public eRefAxis RefAxis { get; set; }
        public bool IsCrossSectionMirrored { get; set; }
        /// <summary>The offsets of the system line from the reference axis, along y and z.</summary>
        public Vector3d Offsets { get; set; } = new Vector3d();
        public string Role { get; set; } = "Beam";
        public double StartCutBack { get; set; }
        public double EndCutBack { get; set; }

        /// <summary>The coordinate system at the start: x along the beam, z as up as the beam allows.</summary>
        public Matrix3d PhysCSStart
        {
            get
            {
                var x = (m_end - m_start).Normalize();
                var y = x.IsParallelTo(Vector3d.kZAxis) ? Vector3d.kYAxis : Vector3d.kZAxis.CrossProduct(x).Normalize();
                return new Matrix3d().SetCoordSystem(m_start, x, y, x.CrossProduct(y));
            }
        }

        public Extents GeomExtents => new Extents().Add(m_start).Add(m_end);

        public override eObjectType Type() => eObjectType.kBeam;
        protected internal override IEnumerable<eObjectType> Kinds() => new[] { eObjectType.kBeamObj, eObjectType.kBeamObject };

        public void SetSysStart(Point3d point)
        {
            m_start = new Point3d(point);
            MarkModified();
        }

        public void SetSysEnd(Point3d point)
        {
            m_end = new Point3d(point);
            MarkModified();
        }

        public Point3d GetPointAtStart() => new Point3d(m_start);
        public Point3d GetPointAtEnd() => new Point3d(m_end);

        public ProfileType GetProfType() => m_profile;

        public void GetLengthOffset(out double startCutBack, out double endCutBack)
        {
            startCutBack = StartCutBack;
            endCutBack = EndCutBack;
        }

        /// <summary>The foot of the perpendicular from the point on the system line, kept between the ends.</summary>
        public Point3d GetClosestPointToSystemline(Point3d point)
        {
            var axis = m_end - m_start;
            double length2 = axis.DotProduct(axis);
            double t = length2 <= 0 ? 0 : Math.Max(0, Math.Min(1, point.Subtract(m_start).DotProduct(axis) / length2));
            return m_start + axis * t;
        }

        /// <summary>Tags the side of the beam the point lies on (over or under the beam's y axis).</summary>
        public void SetUpDownTag(Point3d point, eTag tag)
        {
            PhysCSStart.GetCoordSystem(out var origin, out _, out _, out var z);
            m_tags[tag] = Tuple.Create(new Point3d(point), point.Subtract(origin).DotProduct(z) >= 0 ? eSide.kOver : eSide.kUnder);
        }

        public eSide GetTaggedUpDown(eTag tag) => m_tags.TryGetValue(tag, out var tagged) ? tagged.Item2 : eSide.kOver;

        /// <summary>Copies the other beam's own features onto this one; tells how many were copied.</summary>
        public string CopyFeaturesFrom(Beam other, bool withJointFeatures)
        {
            int copied = 0;
            foreach (var feature in other.Resolve(other.GetFeatures(withJointFeatures)).OfType<FeatureObject>())
            {
                var copy = (FeatureObject)Copy(feature);
                AddFeature(copy);
                copied++;
            }
            return $"{copied} feature(s) copied to beam {Handle}";
        }

        /// <summary>Makes the beams drivers of the joints this beam drives, beside it.</summary>
        public void TransferConnections(List<Beam> beams)
        {
            foreach (var joint in DrivenJoints())
            {
                joint.Drivers = joint.Drivers.Concat(beams.Select(b => b.GetObjectId())).Distinct().ToList();
                joint.Update();
            }
        }

        public override void TransformBy(Matrix3d transformation)
        {
            m_start = transformation.OfPoint(m_start);
            m_end = transformation.OfPoint(m_end);
            MarkModified();
        }

        public override void Accept(VisitorBase visitor) => visitor.visit_AtomicElement(this);

        private static FilerObject Copy(FilerObject obj)
        {
            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            using (var stream = new System.IO.MemoryStream())
            {
                formatter.Serialize(stream, obj);
                stream.Position = 0;
                var copy = (FilerObject)formatter.Deserialize(stream);
                copy.HandleValue = 0;
                copy.SetUniqueId(Guid.NewGuid());
                return copy;
            }
        }
    }
}
