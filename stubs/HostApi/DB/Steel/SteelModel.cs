// Stand-in for the host's API: SteelModel, with the members the steel add-ins use.
namespace Autodesk.Revit.DB.Steel
{
    public class SteelModel
    {
        public static class BuIiltInParameterIds
        {
            public const int ElemMaterialId = -1200001;
            public const int ElemThicknessId = -1200002;
            public const int ElemPortioningId = -1200003;
            public const int ElemCoatingId = -1200004;
            public const int BoltStandardId = -1200005;
            public const int BoltGradeId = -1200006;
            public const int BoltDiameterId = -1200007;
            public const int BoltColumnsId = -1200008;
            public const int BoltRowsId = -1200009;
            public const int BoltLengthId = -1200010;
            public const int BoltHeightId = -1200011;
            public const int BoltColSpacingId = -1200012;
            public const int BoltRowSpacingId = -1200013;
            public const int BoltWidthId = -1200014;
            public const int BoltHeightSpacingId = -1200015;
            public const int BoltCircularRadiusId = -1200016;
            public const int BoltNumberId = -1200017;
            public const int BoltPositionAssemblyId = -1200018;
            public const int AnchorStandardId = -1200019;
            public const int AnchorGradeId = -1200020;
            public const int AnchorDiameterId = -1200021;
            public const int AnchorAssemblyId = -1200022;
            public const int AnchorMountingTypeId = -1200023;
            public const int ConStandardId = -1200024;
            public const int ConGradeId = -1200025;
            public const int ConDiameterId = -1200026;
            public const int ConLengthId = -1200027;
            public const int ConCoatingId = -1200028;
            public const int BoltLengthMethodId = -1200029;
            public const int BoltScrewLengthId = -1200030;
            public const int BoltBindingLengthId = -1200031;
            public const int BoltAdditionLengthId = -1200032;
            public const int BoltInvertId = -1200033;
            public const int BoltIgnoreMaxGapId = -1200034;
            public const int BoltPositionId = -1200035;
            public const int ElemCutLengthId = -1200036;
            public const int ElemCutRotationId = -1200037;
            public const int ElemCutPitchId = -1200038;
            public const int ElemCutPerpendicularId = -1200039;
            public const int ElemCutCrossEndLengthId = -1200040;
            public const int ElemCutTypeId = -1200041;
            public const int WeldDoubleLocationId = -1200042;
            public const int WeldLocationId = -1200043;
            public const int WeldDoubleThicknessId = -1200044;
            public const int WeldThicknessId = -1200045;
            public const int WeldSeamLengthId = -1200046;
            public const int WeldSeamAssemblyId = -1200047;
            public const int WeldPitchId = -1200048;
            public const int WeldSymbolActionId = -1200049;
            public const int WeldDoubleLocationCodeId = -1200050;
            public const int WeldLocationCodeId = -1200051;
            public const int WeldRootOpeningId = -1200052;
            public const int WeldEffectiveThroatId = -1200053;
            public const int WeldPrepDepthId = -1200054;
            public const int WeldDoubleEffectiveThroatId = -1200055;
            public const int WeldDoublePrepDepthId = -1200056;
            public const int WeldDoubleRootOpeningId = -1200057;
            public const int WeldDoubleSymbolActionId = -1200058;
            public const int WeldDoubleExecutingId = -1200059;
            public const int WeldExcutingId = -1200060;
            public const int WeldCaseClosedId = -1200061;
            public const int HoleShapeId = -1200062;
            public const int HoleDiameterId = -1200063;
            public const int HoleSlotLengthId = -1200064;
            public const int HoleSlotDirectionId = -1200065;
            public const int HoleCountersunkDepthId = -1200066;
            public const int HoleCountersunkAngleId = -1200067;
            public const int HoleCountersunkToleranceId = -1200068;
            public const int HoleCountersunkToleranceFamId = -1200069;
            public const int HoleHeadDiameterId = -1200070;
            public const int HoleTappingPositionId = -1200071;
            public const int WeldFieldWeldId = -1200072;
            public const int WeldAdditionalId = -1200073;
            public const int CutGapId = -1200074;
            public const int CutClipUpperId = -1200075;
            public const int CutClipLowerId = -1200076;
            public const int CutFilletTypeId = -1200077;
            public const int CutBevelLength1Id = -1200078;
            public const int CutBevelLength2Id = -1200079;
            public const int CutRadiusId = -1200080;
            public const int CutNotchLengthId = -1200081;
            public const int CutNotchDepthId = -1200082;
            public const int CutAngle2Id = -1200083;
            public const int CutAngle1Id = -1200084;
            public const int CutAngle3Id = -1200085;
            public const int CutAngle4Id = -1200086;
            public const int CutRoundId = -1200087;
            public const int CutTrimClipsId = -1200088;
            public const int BoltThicknessId = -1200089;
            public const int BoltBindingId = -1200090;
            public const int BoltAdditionId = -1200091;
            public const int BoltCalcInvertId = -1200092;
            public const int BoltRemoveGapId = -1200093;
            public const int BoltCalcPositionId = -1200094;
        }
    }
}
