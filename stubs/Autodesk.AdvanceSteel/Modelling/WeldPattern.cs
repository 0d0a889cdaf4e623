// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.WeldPattern, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class WeldPattern : global::Autodesk.AdvanceSteel.Modelling.Connector
    {
        public dynamic AssemblyLocation { get; set; }
        public void GetConnectedObjects(out global::System.Collections.Generic.IEnumerable<global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId> p0, object p1) { p0 = default; }
        public void SetWeldType(object p0, object p1) { }
        public void SetSeamThickness(object p0, object p1) { }
        public dynamic SingleSeamLength { get; set; }
        public dynamic Pitch { get; set; }
        public object MainWeldText { get; set; }
        public void SetFaceShape(object p0, object p1) { }
        public dynamic MainRootOpening { get; set; }
        public dynamic MainEffectiveThroat { get; set; }
        public dynamic MainPreparationDepth { get; set; }
        public dynamic DoubleEffectiveThroat { get; set; }
        public dynamic DoublePreparationDepth { get; set; }
        public dynamic DoubleRootOpening { get; set; }
        public object DoubleWeldText { get; set; }
        public void SetSeamExecuting(object p0, object p1) { }
        public bool IsClosed { get; set; }
        public object Prefix { get; set; }
        public object AdditionalData { get; set; }
        public enum eWeldType
        {
            k_ShopNoWeld,
        }
        public enum eSeamPosition
        {
            MAIN,
            DOUBLE,
        }
        public enum eWeldSurface
        {
        }
        public enum eExecType
        {
        }
    }
}
