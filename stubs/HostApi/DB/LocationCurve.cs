// Stand-in for the host's API: an element placed along a curve.
namespace Autodesk.Revit.DB
{
    public class LocationCurve : Location
    {
        public LocationCurve(Curve curve)
        {
            Curve = curve;
        }

        public Curve Curve { get; set; }

        internal override bool Apply(Transform transform)
        {
            Curve = Curve.CreateTransformed(transform);
            return true;
        }

        internal override Location CopyFor(Element owner) => new LocationCurve(Curve);

        internal override string Describe() => $"{Curve.GetEndPoint(0)}{Curve.GetEndPoint(1)}";
    }
}
