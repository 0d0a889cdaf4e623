// Stand-in for the index service's entity library: the answer to assigning custom property values to a tip version. Part 023's client interface only names it.
namespace Autodesk.Nucleus.Index.Entities.V2
{
    public class AssignCustomPropValuesToTipVersionResponse
    {
    }
}
