// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.UserDefinedPoint, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class UserDefinedPoint : global::Autodesk.AdvanceSteel.ConstructionTypes.ActiveConstructionElement
    {
        public global::Autodesk.AdvanceSteel.Geometry.Point3d Point { get; set; }
        public dynamic GetUniqueId() { return default; }
        public void SetUniqueId(global::System.Guid p0) { }
        public string Handle { get; set; }
    }
}
