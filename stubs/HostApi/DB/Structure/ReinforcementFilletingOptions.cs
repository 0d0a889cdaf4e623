// Stand-in for the host's API: how the fillets of bar curves are given.
namespace Autodesk.Revit.DB.Structure
{
    public enum ReinforcementFilletingOptions
    {
        DoNotIncludeDrawnArcs,
        IncludeDrawnArcs,
        ExplodeDrawnArcs,
    }
}
