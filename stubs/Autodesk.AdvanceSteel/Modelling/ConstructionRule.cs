// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.ConstructionRule, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class ConstructionRule : global::Autodesk.AdvanceSteel.CADAccess.FilerObject
    {
        public global::System.Guid GetUniqueId() { return default; }
    }
}
