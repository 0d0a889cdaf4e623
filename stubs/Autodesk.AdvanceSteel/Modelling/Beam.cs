// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.Beam, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class Beam : global::Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement
    {
        public global::Autodesk.AdvanceSteel.Geometry.Point3d GetPointAtStart() { return default; }
        public global::Autodesk.AdvanceSteel.Geometry.Point3d GetPointAtEnd() { return default; }
        public global::Autodesk.AdvanceSteel.Geometry.Point3d GetClosestPointToSystemline(global::Autodesk.AdvanceSteel.Geometry.Point3d p0) { return default; }
        public dynamic PhysCSStart { get; set; }
        public global::Autodesk.AdvanceSteel.Modelling.ProfileType GetProfType() { return default; }
        public dynamic IsCrossSectionMirrored { get; set; }
        public object RefAxis { get; set; }
        public dynamic Offsets { get; set; }
        public dynamic Role { get; set; }
        public dynamic Material { get; set; }
        public void GetLengthOffset(out double p0, out double p1) { p0 = default; p1 = default; }
        public dynamic GetUniqueId() { return default; }
        public global::System.Collections.Generic.IEnumerable<dynamic> GetFeatures(bool p0) { return new global::System.Collections.Generic.List<dynamic>(); }
        public void AddFeature(global::Autodesk.AdvanceSteel.ConstructionTypes.FeatureObject p0) { }
        public string CopyFeaturesFrom(global::Autodesk.AdvanceSteel.Modelling.Beam p0, bool p1) { return default; }
        public void TransferConnections(global::System.Collections.Generic.List<global::Autodesk.AdvanceSteel.Modelling.Beam> p0) { }
        public void DelFromDb() { }
        public void SetUpDownTag(object p0, object p1) { }
        public dynamic GetTaggedUpDown(object p0) { return default; }
        public global::Autodesk.AdvanceSteel.Geometry.Extents GeomExtents { get; set; }
        public void DelFeature(global::Autodesk.AdvanceSteel.Modelling.BeamMultiContourNotch p0) { }
        public enum eEnd
        {
            kStart,
            kUnknown,
            kEnd,
            kReferenceEnd,
            kLeft,
            kRight,
        }
        public enum eSide
        {
            kOver,
        }
        public enum eTag
        {
            kTagEnd,
        }
    }
}
