// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.ConstructionTypes.ConstructionFeatureRule, with the members its callers use.
namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    public partial class ConstructionFeatureRule
    {
    }
}
