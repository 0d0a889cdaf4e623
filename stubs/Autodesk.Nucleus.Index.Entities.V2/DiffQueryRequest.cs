// Stand-in for the index service's entity library: a query on a diff. Part 023's client interface only names it.
namespace Autodesk.Nucleus.Index.Entities.V2
{
    public class DiffQueryRequest
    {
    }
}
