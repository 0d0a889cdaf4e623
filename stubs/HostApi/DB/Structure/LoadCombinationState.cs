// Stand-in for the host's API: the limit state a load combination is checked for.
namespace Autodesk.Revit.DB.Structure
{
    public enum LoadCombinationState
    {
        Serviceability,
        Ultimate,
        Accidental,
        Special,
        ServiceabilityRare,
        ServiceabilityFrequent,
        ServiceabilityQuasiPermanent,
    }
}
