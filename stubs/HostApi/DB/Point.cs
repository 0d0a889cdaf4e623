// Stand-in for the host's API: a point as a geometry object.
namespace Autodesk.Revit.DB
{
    public class Point : GeometryObject
    {
        private Point(XYZ coord)
        {
            Coord = coord;
        }

        public XYZ Coord { get; }

        public static Point Create(XYZ coord) => new Point(coord);
    }
}
