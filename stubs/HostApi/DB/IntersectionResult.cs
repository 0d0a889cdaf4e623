// Stand-in for the host's API: a point where geometry meets or projects, with its parameter, face coordinates and distance.
namespace Autodesk.Revit.DB
{
    public class IntersectionResult
    {
        public XYZ XYZPoint { get; set; }
        public double Parameter { get; set; }
        public UV UVPoint { get; set; }
        public double Distance { get; set; }
        public Edge EdgeObject { get; set; }
    }
}
