// Stand-in for the host's API: the environment a macro module is made and built in.
namespace Autodesk.Revit.DB.Macros
{
    public enum MacroEnvironment
    {
        Dynamo = 0,
    }
}
