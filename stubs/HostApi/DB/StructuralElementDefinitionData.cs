// Stand-in for the host's API: a structural member's profile definition; its callers only ask whether there is one.
namespace Autodesk.Revit.DB
{
    public class StructuralElementDefinitionData
    {
    }
}
