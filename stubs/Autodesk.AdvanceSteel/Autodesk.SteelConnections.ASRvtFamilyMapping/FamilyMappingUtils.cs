// Stand-in for the steel link library: the mapping between steel sections and host families, kept for a model while it syncs; its callers only make it.
namespace Autodesk.SteelConnections.ASRvtFamilyMapping
{
    public class FamilyMappingUtils
    {
    }
}
