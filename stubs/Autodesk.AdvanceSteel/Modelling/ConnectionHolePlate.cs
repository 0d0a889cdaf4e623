// Stand-in for the steel modelling library: holes in a plate.
using System;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.Connection;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class ConnectionHolePlate : ConnectionHoleFeature
    {
        public ConnectionHolePlate() { }

        public ConnectionHolePlate(Plate plate, Matrix3d coordinateSystem)
        {
            CS = coordinateSystem;
            Depth = plate.Thickness;
        }
    }
}
