// Stand-in for the host's API: a project's position in shared coordinates (east-west, north-south, elevation, angle to true north).
namespace Autodesk.Revit.DB
{
    public class ProjectPosition
    {
        public ProjectPosition(double eastWest, double northSouth, double elevation, double angle)
        {
            EastWest = eastWest;
            NorthSouth = northSouth;
            Elevation = elevation;
            Angle = angle;
        }

        public double EastWest { get; }
        public double NorthSouth { get; }
        public double Elevation { get; }
        public double Angle { get; }
    }
}
