// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.CADAccess.FilerObject, with the members its callers use.
namespace Autodesk.AdvanceSteel.CADAccess
{
    public partial class FilerObject
    {
        public dynamic Handle { get; set; }
        public static global::Autodesk.AdvanceSteel.CADAccess.FilerObject GetFilerObjectByHandle(string p0) { return default; }
        public global::Autodesk.AdvanceSteel.CADAccess.FilerObject.eObjectType Type() { return default; }
        public global::System.Guid GetUniqueId() { return default; }
        public global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId GetObjectId() { return default; }
        public static global::Autodesk.AdvanceSteel.CADAccess.FilerObject GetFilerObject(global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId p0) { return default; }
        public bool IsKindOf(object p0) { return default; }
        public void DelFromDb() { }
        public bool SkipEraseEnvironment { get; set; }
        public void Accept(object p0) { }
        public void WriteToDb() { }
        public enum eObjectType
        {
            kPlate,
            kBoltPattern,
            kTekaBoltPattern,
            kAssymConnPattern,
            kHilti_Pattern,
            kMeister_Pattern,
            kOverlayPattern,
            kFoundationPlatePattern,
            kAnchorBoltPattern,
            kShearStudPattern,
            kWeldEntity,
            kUserAutoConstructionObject,
            kContourCutting,
            kRetainedCutting,
            kShorteningEntity,
            kPartCornerCut,
            kSlopedCutting,
            kHolePattern,
            kSlottedHolePattern,
            kUserDefinedConnectionObj,
            kTagConnection,
            kFeatureObject,
            kScrewBoltPattern,
            kAnchorPattern,
            kStructConnectionCustomObject,
            kBeamObject,
            kBeamShorteningFeatureObject,
            kBeamObj,
            kPlateObj,
            kClassArchComp,
            kClassPart,
            kClassJointPart,
            kClassGraphicsBase,
            kClassAcDbSortentsTable,
            kClassAsDwgModel,
            kClassAnalyticalWithAttachments,
            kClassAnalyticalLine,
            kClassCameraDefinition,
            kClassBitmapCache,
            kClassPrintxyzDisplayVariable,
            kClassPrintxypoDisplayVariable,
            kClassDisplayprintDisplayVariable,
            kClassPrintprintDisplayVariable,
            kClassLayout,
            kClassViewport,
            kClassAcDbVisualStyle,
            kClassRasterImage,
            kClassComputingFilter,
            kClassRevitSketch,
            kClassConName,
            kClassEntity,
            kClassSketch,
            kClassPlaneSketch,
            kClassMarkPart,
            kPlateContourNotch,
            kBeamMultiContourNotch,
            kConnector,
            kConnectionHoleFeature,
            kAnyPlate,
            kBeam,
        }
        public enum eFilletTypes
        {
            kFilletTypesFilletAsymetric,
        }
    }
}
