// Stand-in for the steel modelling library: Autodesk.AutoCAD.Geometry.Vector3d, with the members its callers use.
namespace Autodesk.AutoCAD.Geometry
{
    public partial class Vector3d
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }
}
