// Stand-in for the host's API: the host's handle on the project parameters that a parameter server may read and change.
namespace Autodesk.Revit.DB
{
    public class ProjectParameterAccess
    {
    }
}
