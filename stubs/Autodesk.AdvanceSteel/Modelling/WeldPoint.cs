// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.WeldPoint, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class WeldPoint
    {
        public WeldPoint() { }
        public WeldPoint(object position, object weld_x_axis, object weld_y_axis) { }
        public void WriteToDb() { }
        public void Connect(global::Autodesk.AdvanceSteel.CADAccess.FilerObject[] objects) { }
        public dynamic GetUniqueId() { return default; }
    }
}
