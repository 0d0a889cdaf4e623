// Stand-in for the index service's entity library: the properties of a diff between two versions. Part 023's client interface only names it.
namespace Autodesk.Nucleus.Index.Entities.V2
{
    public class DiffIndexDef
    {
    }
}
