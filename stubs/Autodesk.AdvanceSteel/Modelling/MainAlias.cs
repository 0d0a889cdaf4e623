// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.MainAlias, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class MainAlias : global::Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement
    {
        public void GetConnectedObjects(out global::System.Collections.Generic.IEnumerable<global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId> p0, object p1) { p0 = default; }
        public double Volume { get; set; }
    }
}
