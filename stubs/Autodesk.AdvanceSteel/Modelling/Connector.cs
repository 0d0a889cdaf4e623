// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.Connector, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class Connector : global::Autodesk.AdvanceSteel.ConstructionTypes.ActiveConstructionElement
    {
        public int NumberOfDrivenConObj { get; set; }
        public global::Autodesk.AdvanceSteel.Arrangement.Arranger Arranger { get; set; }
        public dynamic ArrangerType { get; set; }
        public global::Autodesk.AdvanceSteel.CADAccess.Matrix3d CS { get; set; }
        public void SetCS(global::Autodesk.AdvanceSteel.CADAccess.Matrix3d p0) { }
        public void WriteToDb() { }
        public void Connect(global::Autodesk.AdvanceSteel.CADAccess.FilerObject p0, global::Autodesk.AdvanceSteel.CADAccess.Matrix3d p1) { }
        public string Material { get; set; }
        public string Standard { get; set; }
        public double Diameter { get; set; }
        public double Length { get; set; }
        public dynamic GetUniqueId() { return default; }
        public object Grade { get; set; }
        public object Coating { get; set; }
        public dynamic Normal { get; set; }
    }
}
