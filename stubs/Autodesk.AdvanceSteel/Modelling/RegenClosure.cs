// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.RegenClosure, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class RegenClosure
    {
        public void AddChangedItems(global::System.Collections.Generic.IEnumerable<global::System.Guid> items, global::Autodesk.AdvanceSteel.Modelling.RegenInfo.eRegenReason reason) { }
    }
}
