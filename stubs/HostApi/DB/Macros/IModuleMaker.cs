// Stand-in for the host's API: what makes a new macro module's project in its folder.
namespace Autodesk.Revit.DB.Macros
{
    public interface IModuleMaker
    {
        void Execute(string folder);
    }
}
