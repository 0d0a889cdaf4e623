// Stand-in for the steel modelling library: rows and columns bounded by a rectangle of a length and a width.
using System;

namespace Autodesk.AdvanceSteel.Arrangement
{
    [Serializable]
    public class BoundedRectArranger : Arranger
    {
        public BoundedRectArranger(double length, double width)
        {
            Type = eArrangerType.kFinitRectangularArranger;
            Length = length;
            Width = width;
        }
    }
}
