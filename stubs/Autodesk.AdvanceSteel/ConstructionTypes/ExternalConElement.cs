// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.ConstructionTypes.ExternalConElement, with the members its callers use.
namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    public partial class ExternalConElement : global::Autodesk.AdvanceSteel.ConstructionTypes.ActiveConstructionElement
    {
        public static void RegisterExternalResolver(global::Autodesk.SteelConnections.ASRvtModeler.ExternalElementResolverImpl p0) { }
    }
}
