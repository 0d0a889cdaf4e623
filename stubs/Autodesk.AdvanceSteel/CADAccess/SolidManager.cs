// Stand-in for the steel modelling library: the solids of steel objects; its callers only name it.
namespace Autodesk.AdvanceSteel.CADAccess
{
    public static class SolidManager
    {
    }
}
