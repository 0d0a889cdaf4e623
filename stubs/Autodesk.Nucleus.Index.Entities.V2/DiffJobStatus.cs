// Stand-in for the index service's entity library: the status of one diff job. Part 023's client interface only names it.
namespace Autodesk.Nucleus.Index.Entities.V2
{
    public class DiffJobStatus
    {
    }
}
