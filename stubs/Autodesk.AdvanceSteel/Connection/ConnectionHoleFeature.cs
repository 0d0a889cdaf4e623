// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Connection.ConnectionHoleFeature, with the members its callers use.
namespace Autodesk.AdvanceSteel.Connection
{
    public partial class ConnectionHoleFeature : global::Autodesk.AdvanceSteel.ConstructionTypes.FeatureObject
    {
        public dynamic GetOwner() { return default; }
        public global::Autodesk.AdvanceSteel.Arrangement.Arranger Arranger { get; set; }
        public global::Autodesk.AdvanceSteel.Modelling.Hole Hole { get; set; }
        public double Depth { get; set; }
        public void updateYourself() { }
        public bool HasDrivingPassiveConstructionObject { get; set; }
        public void SetHoleType(object p0) { }
        public global::Autodesk.AdvanceSteel.CADAccess.Matrix3d CSExact { get; set; }
        public global::Autodesk.AdvanceSteel.CADAccess.Matrix3d CS { get; set; }
        public object DrivingPassiveConstructionObject { get; set; }
        public dynamic GetObjectId() { return default; }
    }
}
