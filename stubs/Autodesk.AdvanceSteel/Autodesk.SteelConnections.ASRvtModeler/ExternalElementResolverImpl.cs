// Stand-in for the steel link library: finds the host elements that steel objects stand for.
namespace Autodesk.SteelConnections.ASRvtModeler
{
    public class ExternalElementResolverImpl
    {
    }
}
