// Stand-in for the host's API: how a load combination combines its components.
namespace Autodesk.Revit.DB.Structure
{
    public enum LoadCombinationType
    {
        Combination,
        Envelope,
    }
}
