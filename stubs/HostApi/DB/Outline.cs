// Stand-in for the host's API: an axis-aligned box given by its two corners.
namespace Autodesk.Revit.DB
{
    public class Outline
    {
        public Outline(XYZ minimumPoint, XYZ maximumPoint)
        {
            MinimumPoint = minimumPoint;
            MaximumPoint = maximumPoint;
        }

        public XYZ MinimumPoint { get; set; }
        public XYZ MaximumPoint { get; set; }
        public bool IsEmpty => MinimumPoint.X > MaximumPoint.X || MinimumPoint.Y > MaximumPoint.Y || MinimumPoint.Z > MaximumPoint.Z;

        public void AddPoint(XYZ point)
        {
            MinimumPoint = new XYZ(System.Math.Min(MinimumPoint.X, point.X), System.Math.Min(MinimumPoint.Y, point.Y), System.Math.Min(MinimumPoint.Z, point.Z));
            MaximumPoint = new XYZ(System.Math.Max(MaximumPoint.X, point.X), System.Math.Max(MaximumPoint.Y, point.Y), System.Math.Max(MaximumPoint.Z, point.Z));
        }
    }
}
