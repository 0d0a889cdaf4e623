// Stand-in for the index service's entity library: the version pairs that a batch of diff jobs compares. Part 023's client interface only names it.
namespace Autodesk.Nucleus.Index.Entities.V2
{
    public class DiffVersionsQueryRequest
    {
    }
}
