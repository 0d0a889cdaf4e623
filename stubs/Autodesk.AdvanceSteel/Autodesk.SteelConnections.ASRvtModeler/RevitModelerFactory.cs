// Stand-in for the steel link library: makes the host modelers the steel engine computes its solids with.
namespace Autodesk.SteelConnections.ASRvtModeler
{
    public class RevitModelerFactory
    {
    }
}
