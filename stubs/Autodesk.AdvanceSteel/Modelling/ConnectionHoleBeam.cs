// Stand-in for the steel modelling library: holes in a beam, placed from one of its ends.
using System;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.Connection;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class ConnectionHoleBeam : ConnectionHoleFeature
    {
        public ConnectionHoleBeam() { }

        public ConnectionHoleBeam(Beam beam, Matrix3d coordinateSystem, Beam.eEnd referenceEnd)
        {
            CS = coordinateSystem;
            ReferenceEnd = referenceEnd;
        }

        public Beam.eEnd ReferenceEnd { get; }
    }
}
