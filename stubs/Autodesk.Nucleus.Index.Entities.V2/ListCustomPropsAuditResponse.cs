// Stand-in for the index service's entity library: a page of the audit of a version's custom properties. Part 023's client interface only names it.
namespace Autodesk.Nucleus.Index.Entities.V2
{
    public class ListCustomPropsAuditResponse
    {
    }
}
