// Stand-in for the steel modelling library: a weld at a point, between the parts it connects.
using System;
using Autodesk.AdvanceSteel.Geometry;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class WeldPoint : WeldPattern
    {
        public WeldPoint() { }

        public WeldPoint(Point3d position, Vector3d weld_x_axis, Vector3d weld_y_axis)
        {
            var x = new Vector3d(weld_x_axis).Normalize();
            var y = new Vector3d(weld_y_axis).Normalize();
            SetCS(new CADAccess.Matrix3d().SetCoordSystem(position, x, y, x.CrossProduct(y)));
        }
    }
}
