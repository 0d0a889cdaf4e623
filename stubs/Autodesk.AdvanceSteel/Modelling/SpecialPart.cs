// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.SpecialPart, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class SpecialPart : global::Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement
    {
    }
}
