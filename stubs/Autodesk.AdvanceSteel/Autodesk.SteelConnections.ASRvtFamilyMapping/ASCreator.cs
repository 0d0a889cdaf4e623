// Stand-in for the steel modelling library: Autodesk.SteelConnections.ASRvtFamilyMapping.ASCreator, with the members its callers use.
namespace Autodesk.SteelConnections.ASRvtFamilyMapping
{
    public partial class ASCreator
    {
    }
}
