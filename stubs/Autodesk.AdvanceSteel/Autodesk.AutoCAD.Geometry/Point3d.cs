// Stand-in for the steel modelling library: Autodesk.AutoCAD.Geometry.Point3d, with the members its callers use.
namespace Autodesk.AutoCAD.Geometry
{
    public partial class Point3d
    {
        public static dynamic Origin { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }
}
