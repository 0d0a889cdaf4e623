// Stand-in for the steel modelling library: a contour cut of a plate.
using System;
using Autodesk.AdvanceSteel.Geometry;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class PlateContourNotch : ContourNotch
    {
        public PlateContourNotch() { }

        /// <summary>A cut of the plate by the polygon, on the plate's face of the given index.</summary>
        public PlateContourNotch(Plate plate, int face, Polyline3d polygon, Vector3d normal, Vector3d referenceDirection)
            : base(polygon, normal, referenceDirection)
        {
            Face = face;
        }

        public int Face { get; }

        public override eObjectType Type() => eObjectType.kPlateContourNotch;
    }
}
