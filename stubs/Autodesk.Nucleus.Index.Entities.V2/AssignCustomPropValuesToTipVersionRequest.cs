// Stand-in for the index service's entity library: the custom property values to assign to a model's tip version. Part 023's client interface only names it.
namespace Autodesk.Nucleus.Index.Entities.V2
{
    public class AssignCustomPropValuesToTipVersionRequest
    {
    }
}
