// Stand-in for the steel modelling library: a weld between parts, its main and double seams (type, thickness, face shape, execution) and texts.
using System;
using System.Collections.Generic;
using Autodesk.AdvanceSteel.CADLink.Database;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class WeldPattern : Connector
    {
        private readonly Dictionary<eSeamPosition, Seam> m_seams = new Dictionary<eSeamPosition, Seam>
        {
            { eSeamPosition.MAIN, new Seam() },
            { eSeamPosition.DOUBLE, new Seam() },
        };

        public enum eWeldType
        {
            k_ShopNoWeld,
        }

        public enum eSeamPosition
        {
            MAIN,
            DOUBLE,
        }

        /// <summary>
        /// This stub's enum has no members, so the face shape of a seam can only hold the default
        /// value 0, unlike the library, whose enum names the face shapes.
        /// </summary>
        public enum eWeldSurface
        {
        }

        /// <summary>
        /// This stub's enum has no members, so a seam's execution can only hold the default value
        /// 0, unlike the library, whose enum names the execution kinds.
        /// </summary>
        public enum eExecType
        {
        }

        public eAssemblyLocation AssemblyLocation { get; set; }
        public double SingleSeamLength { get; set; }
        public double Pitch { get; set; }
        public bool IsClosed { get; set; }
        public string MainWeldText { get; set; }
        public string DoubleWeldText { get; set; }
        public string Prefix { get; set; }
        public string AdditionalData { get; set; }
        public double MainRootOpening { get; set; }
        public double MainEffectiveThroat { get; set; }
        public double MainPreparationDepth { get; set; }
        public double DoubleRootOpening { get; set; }
        public double DoubleEffectiveThroat { get; set; }
        public double DoublePreparationDepth { get; set; }

        public override eObjectType Type() => eObjectType.kWeldEntity;

        public void SetWeldType(eSeamPosition position, eWeldType type) => m_seams[position].Type = type;
        public void SetSeamThickness(eSeamPosition position, double thickness) => m_seams[position].Thickness = thickness;
        public void SetFaceShape(eSeamPosition position, eWeldSurface surface) => m_seams[position].Surface = surface;
        public void SetSeamExecuting(eSeamPosition position, eExecType execution) => m_seams[position].Execution = execution;

        /// <summary>The parts the weld joins.</summary>
        public void GetConnectedObjects(out IEnumerable<ObjectId> connectedObjects, eAssemblyLocation location) =>
            connectedObjects = DrivingPassiveConstructionObject?.Drivers ?? new List<ObjectId>();

        public override void Accept(VisitorBase visitor) => visitor.visit_WeldPattern(this);

        [Serializable]
        private class Seam
        {
            public eWeldType Type { get; set; }
            public double Thickness { get; set; }
            public eWeldSurface Surface { get; set; }
            public eExecType Execution { get; set; }
        }
    }
}
