// Stand-in for the maker's desktop analytics SDK: one facet (a group of fields) of an analytics record.
namespace Autodesk.ADPDesktopSDK.Facets
{
    public abstract class Facet
    {
    }
}
