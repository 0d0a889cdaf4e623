// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.ConnectionHolePlate, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class ConnectionHolePlate : global::Autodesk.AdvanceSteel.Connection.ConnectionHoleFeature
    {
        public ConnectionHolePlate() { }
        public ConnectionHolePlate(global::Autodesk.AdvanceSteel.Modelling.Plate p0, global::Autodesk.AdvanceSteel.CADAccess.Matrix3d p1) { }
    }
}
