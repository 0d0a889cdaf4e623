// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.ConstructionTypes.RuleParameterSet, with the members its callers use.
namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    public partial class RuleParameterSet : global::Autodesk.AdvanceSteel.CADAccess.FilerObject
    {
        public global::System.Guid GetUniqueId() { return default; }
    }
}
