// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.ScrewBoltPattern, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class ScrewBoltPattern : global::Autodesk.AdvanceSteel.Modelling.BoltPattern
    {
        public dynamic GetObjectId() { return default; }
        public global::Autodesk.AdvanceSteel.Connection.Connection GetConnection() { return default; }
        public string Standard { get; set; }
        public string Grade { get; set; }
        public string BoltAssembly { get; set; }
        public double ScrewDiameter { get; set; }
        public dynamic BindingLength { get; set; }
        public dynamic BindingLengthAddition { get; set; }
        public bool IsInverted { get; set; }
        public dynamic AssemblyLocation { get; set; }
        public dynamic Coating { get; set; }
        public dynamic Material { get; set; }
        public bool IgnoreMaxGap { get; set; }
        public dynamic HoleTolerance { get; set; }
        public void WriteToDb() { }
        public void Connect(global::Autodesk.AdvanceSteel.CADAccess.FilerObject[] p0) { }
        public dynamic GetUniqueId() { return default; }
        public dynamic ScrewLength { get; set; }
    }
}
