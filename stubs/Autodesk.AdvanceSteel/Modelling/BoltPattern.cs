// Stand-in for the steel modelling library: a bolt pattern, its placement and direction, and the parts it connects.
using System;
using System.Collections.Generic;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.Geometry;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class BoltPattern : Connector
    {
        protected BoltPattern() { }

        protected BoltPattern(Point3d center, Vector3d xDirection, Vector3d yDirection)
        {
            var x = new Vector3d(xDirection).Normalize();
            var y = new Vector3d(yDirection).Normalize();
            SetCS(new CADAccess.Matrix3d().SetCoordSystem(center, x, y, x.CrossProduct(y)));
        }

        public Point3d Center => CS.Origin;
        public Vector3d XDirection => CS.OfVector(Vector3d.kXAxis);
        public Vector3d YDirection => CS.OfVector(Vector3d.kYAxis);
        public bool IsInverted { get; set; }
        /// <summary>The direction the bolts point in: the normal, turned round when inverted.</summary>
        public Vector3d BoltNormal => IsInverted ? -Normal : Normal;

        /// <summary>The parts the pattern connects.</summary>
        public void GetConnectedObjects(out IEnumerable<ObjectId> connectedObjects, eAssemblyLocation location) =>
            connectedObjects = DrivingPassiveConstructionObject?.Drivers ?? new List<ObjectId>();
    }
}
