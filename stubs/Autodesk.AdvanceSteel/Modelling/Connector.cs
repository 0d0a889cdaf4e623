// Stand-in for the steel modelling library: a connection means placed by an arranger in a coordinate system (a shear stud pattern, and the base of bolt and weld patterns); connecting parts makes the joint that ties them.
using System;
using System.Linq;
using Autodesk.AdvanceSteel.Arrangement;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Geometry;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class Connector : AtomicElement
    {
        public Arranger Arranger { get; set; }
        /// <summary>The arranger's type; setting another type puts a new arranger of that type in its place.</summary>
        public Arranger.eArrangerType ArrangerType
        {
            get => Arranger?.Type ?? Arranger.eArrangerType.eUnknown;
            set
            {
                if (value == ArrangerType)
                    return;
                Arranger = value == Arranger.eArrangerType.kCircleArranger
                    ? new CircleArranger(new Matrix2d(), Arranger?.Radius ?? 0.0, Arranger?.NumberOfElements ?? 0)
                    : (Arranger)new BoundedRectArranger(Arranger?.Length ?? 0.0, Arranger?.Width ?? 0.0);
            }
        }
        public Matrix3d CS { get; private set; } = new Matrix3d();
        public string Standard { get; set; }
        public string Grade { get; set; }
        public double Diameter { get; set; }
        public double Length { get; set; }

        /// <summary>The z axis of the coordinate system.</summary>
        public Vector3d Normal
        {
            get
            {
                CS.GetCoordSystem(out _, out _, out _, out var z);
                return z;
            }
        }

        public override eObjectType Type() => eObjectType.kConnector;

        public void SetCS(Matrix3d coordinateSystem)
        {
            CS = coordinateSystem;
            MarkModified();
        }

        /// <summary>Connects the means to one part, placed by the coordinate system.</summary>
        public void Connect(FilerObject part, Matrix3d coordinateSystem)
        {
            SetCS(coordinateSystem);
            Connect(new[] { part });
        }

        /// <summary>Ties the parts together through this means: a connection joint driven by the parts, driving the means.</summary>
        public void Connect(FilerObject[] objects)
        {
            if (HandleValue == 0)
                WriteToDb();
            var connection = new Connection.Connection(this);
            connection.WriteToDb();
            var joint = new ConnectionConstructionObject(connection) { Drivers = objects.Select(o => o.GetObjectId()).ToList(), ShouldDeleteDrivenWhenDeleteJoint = false };
            joint.WriteToDb();
            joint.AddDriven(this);
            MarkModified();
        }

        public override void TransformBy(Matrix3d transformation)
        {
            CS.GetCoordSystem(out var o, out var x, out var y, out var z);
            CS = new Matrix3d().SetCoordSystem(transformation.OfPoint(o), transformation.OfVector(x), transformation.OfVector(y), transformation.OfVector(z));
            MarkModified();
        }

        public override void Accept(VisitorBase visitor) => visitor.visit_Connector(this);
    }
}
