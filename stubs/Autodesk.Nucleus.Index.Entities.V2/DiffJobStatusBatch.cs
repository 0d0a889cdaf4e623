// Stand-in for the index service's entity library: the statuses of a batch of diff jobs. Part 023's client interface only names it.
namespace Autodesk.Nucleus.Index.Entities.V2
{
    public class DiffJobStatusBatch
    {
    }
}
