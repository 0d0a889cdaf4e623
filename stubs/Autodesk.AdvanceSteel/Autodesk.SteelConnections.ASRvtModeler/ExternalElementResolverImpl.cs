// Stand-in for the steel modelling library: Autodesk.SteelConnections.ASRvtModeler.ExternalElementResolverImpl, with the members its callers use.
namespace Autodesk.SteelConnections.ASRvtModeler
{
    public partial class ExternalElementResolverImpl
    {
    }
}
