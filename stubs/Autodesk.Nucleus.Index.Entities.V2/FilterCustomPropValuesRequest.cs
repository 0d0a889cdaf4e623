// Stand-in for the index service's entity library: a filter on a version's custom property values. Part 023's client interface only names it.
namespace Autodesk.Nucleus.Index.Entities.V2
{
    public class FilterCustomPropValuesRequest
    {
    }
}
