// Stand-in for the steel modelling library: elements on a circle of a radius, in the plane of a coordinate system.
using System;
using Autodesk.AdvanceSteel.Geometry;

namespace Autodesk.AdvanceSteel.Arrangement
{
    [Serializable]
    public class CircleArranger : Arranger
    {
        public CircleArranger(Matrix2d coordinateSystem, double radius, int numberOfElements)
        {
            Type = eArrangerType.kCircleArranger;
            Radius = radius;
            NumberOfElements = numberOfElements;
        }
    }
}
