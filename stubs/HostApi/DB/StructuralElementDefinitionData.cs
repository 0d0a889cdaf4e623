// Stand-in for the host's API: StructuralElementDefinitionData, with the members the steel add-ins use.
namespace Autodesk.Revit.DB
{
    public class StructuralElementDefinitionData
    {
    }
}
