// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.CADAccess.RevitUpdater, with the members its callers use.
namespace Autodesk.AdvanceSteel.CADAccess
{
    public partial class RevitUpdater
    {
        public RevitUpdater() { }
        public RevitUpdater(global::Autodesk.Revit.DB.Document p0) { }
        public void CollectChangedElements() { }
        public global::System.Collections.Generic.IEnumerable<dynamic> GetChangedRvtIds() { return new global::System.Collections.Generic.List<dynamic>(); }
        public void AddRvtIdsWithAlreadyUpToDateGraphics(global::System.Collections.Generic.ISet<global::Autodesk.Revit.DB.ElementId> p0) { }
        public void AddRevitElementsMarkedAsDelayed(object p0) { }
    }
}
