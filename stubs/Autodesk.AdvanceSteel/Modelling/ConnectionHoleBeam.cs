// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.ConnectionHoleBeam, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class ConnectionHoleBeam : global::Autodesk.AdvanceSteel.Connection.ConnectionHoleFeature
    {
        public ConnectionHoleBeam() { }
        public ConnectionHoleBeam(global::Autodesk.AdvanceSteel.Modelling.Beam p0, global::Autodesk.AdvanceSteel.CADAccess.Matrix3d p1, object p2) { }
    }
}
