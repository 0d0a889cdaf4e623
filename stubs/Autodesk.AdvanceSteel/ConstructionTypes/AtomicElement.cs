// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement, with the members its callers use.
namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    public partial class AtomicElement : global::Autodesk.AdvanceSteel.ConstructionTypes.ActiveConstructionElement
    {
        public global::System.Collections.Generic.IEnumerable<global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId> GetFeatures(bool p0) { return new global::System.Collections.Generic.List<global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId>(); }
        public void GetConnectedElements(out global::System.Collections.Generic.IEnumerable<global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId> p0) { p0 = default; }
        public global::System.Guid GetUniqueId() { return default; }
        public global::Autodesk.AdvanceSteel.Connection.Connection GetConnection() { return default; }
        public void AddFeature(global::Autodesk.AdvanceSteel.Connection.ConnectionHoleFeature p0) { }
        public void UpdateYourselfAsConnectionMeans() { }
        public string Material { get; set; }
        public object Coating { get; set; }
        public global::System.Collections.Generic.IEnumerable<global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId> GetFeatures() { return new global::System.Collections.Generic.List<global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId>(); }
        public void DelFeature(global::Autodesk.AdvanceSteel.Connection.ConnectionHoleFeature p0) { }
        public enum eAssemblyLocation
        {
            kMainMember,
        }
    }
}
