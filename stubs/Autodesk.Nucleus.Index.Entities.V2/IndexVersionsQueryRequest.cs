// Stand-in for the index service's entity library: the versions that a batch of indexing jobs indexes. Part 023's client interface only names it.
namespace Autodesk.Nucleus.Index.Entities.V2
{
    public class IndexVersionsQueryRequest
    {
    }
}
