// Stand-in for the host's API: an elliptical curve (no part creates one; the parts only test for it).
namespace Autodesk.Revit.DB
{
    public abstract class Ellipse : Curve
    {
        public XYZ Center { get; protected set; }
        public XYZ Normal { get; protected set; }
    }
}
