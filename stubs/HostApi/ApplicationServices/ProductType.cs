// Stand-in for the host's API: the editions of the host product.
namespace Autodesk.Revit.ApplicationServices
{
    public enum ProductType
    {
        Unknown,
        Revit,
        MEP,
        Structure,
        Architecture,
        LT,
        Vasari,
    }
}
