// Stand-in for the steel link library: the solid modelers the steel engine can use.
namespace Autodesk.SteelConnections.ASRvtModeler
{
    public enum ModelerType
    {
        Native,
        RevitExt,
    }
}
