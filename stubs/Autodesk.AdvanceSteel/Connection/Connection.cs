// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Connection.Connection, with the members its callers use.
namespace Autodesk.AdvanceSteel.Connection
{
    public partial class Connection : global::Autodesk.AdvanceSteel.ConstructionTypes.PassiveConstructionObject
    {
        public int getNumberOfMeans() { return default; }
        public global::Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement getMeans(int p0) { return default; }
        public int NumberOfDrivenConObj { get; set; }
        public global::Autodesk.AdvanceSteel.ConstructionTypes.PassiveConstructionObject GetDrivenConObj(int p0) { return default; }
        public global::System.Guid GetUniqueId() { return default; }
    }
}
