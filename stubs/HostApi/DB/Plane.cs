// Stand-in for the host's API: a plane given by its origin and normal.
namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Unlike Revit, CreateByOriginAndBasis keeps only the normal of the given basis, and XVec and
    /// YVec are always rederived from that normal.
    /// </summary>
    public class Plane
    {
        private Plane(XYZ normal, XYZ origin)
        {
            Normal = normal.Normalize();
            Origin = origin;
            XVec = (System.Math.Abs(Normal.Z) < 0.9 ? XYZ.BasisZ : XYZ.BasisX).CrossProduct(Normal).Normalize();
            YVec = Normal.CrossProduct(XVec);
        }

        public XYZ Normal { get; }
        public XYZ Origin { get; }
        public XYZ XVec { get; }
        public XYZ YVec { get; }

        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin) => new Plane(normal, origin);

        public static Plane CreateByOriginAndBasis(XYZ origin, XYZ basisX, XYZ basisY) => new Plane(basisX.CrossProduct(basisY), origin);

        /// <summary>The point's coordinates in the plane and its distance from it.</summary>
        public void Project(XYZ point, out UV uv, out double distance)
        {
            var vector = point - Origin;
            uv = new UV(vector.DotProduct(XVec), vector.DotProduct(YVec));
            distance = System.Math.Abs(vector.DotProduct(Normal));
        }

        public static Plane CreateByThreePoints(XYZ point1, XYZ point2, XYZ point3) => new Plane((point2 - point1).CrossProduct(point3 - point1), point1);
    }
}
