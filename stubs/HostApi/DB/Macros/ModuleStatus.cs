// Stand-in for the host's API: the state of a macro module's project and build.
namespace Autodesk.Revit.DB.Macros
{
    public enum ModuleStatus
    {
        Loaded,
        Failed,
        LoadFailed,
        Disabled,
        ProjectNotFound,
        NoModulePath,
    }
}
