// Stand-in for the host's API: where a splice stands: the point and normal of its splice plane.
namespace Autodesk.Revit.DB.Structure
{
    public class RebarSpliceGeometry
    {
        internal RebarSpliceGeometry(XYZ origin, XYZ normal)
        {
            SpliceOrigin = origin;
            SpliceNormal = normal;
        }

        public bool IsValidObject => true;
        public XYZ SpliceOrigin { get; }
        public XYZ SpliceNormal { get; }
    }
}
