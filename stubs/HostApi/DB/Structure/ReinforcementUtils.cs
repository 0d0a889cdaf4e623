// Stand-in for the host's API: the host's rebar utilities: the add-in that splits rebar sets, bar data of a set, unit formatting. What
// only the host's rebar geometry engine computes (hooks, fillets, bend data, crank curves, view graphics) the stand-in says it has not.
// Per-end data of a set is kept in the model as its parameters "HookAtStart"/"HookAtEnd", "CrankAtStart"/"CrankAtEnd",
// "EndTreatmentAtStart"/"EndTreatmentAtEnd" (element ids), its shape as "RebarShapeId" and its bar type as "BarTypeId".
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Structure
{
    public static class ReinforcementUtils
    {
        /// <summary>Stand-in plumbing: the rebar interface that an add-in handed the host; the host asks it to split sets.</summary>
        public static IRebarInterface RebarInterface { get; private set; }

        public static void InitializeRebarInterface(IRebarInterface rebarInterface) => RebarInterface = rebarInterface;

        public static bool IsBarIncluded(Element reinforcementElement, int barPositionIndex) => AsRebar(reinforcementElement).DoesBarExistAtPosition(barPositionIndex);

        public static int GetNumberOfBarPositions(Element reinforcementElement) => AsRebar(reinforcementElement).NumberOfBarPositions;

        /// <summary>The elements that depend on this one: its tags, the multi-reference annotations over it, and rebar sets constrained to it.</summary>
        public static IList<ElementId> GetAllDependentElements(Element element) => element.Document.AllElements.Where(e =>
                e.ParameterStore.TryGetValue("TaggedElementId", out var tagged) && element.Id.Equals(tagged)
                || e is MultiReferenceAnnotation annotation && annotation.GetMultiReferenceAnnotationOptions().GetElementsToDimension().Contains(element.Id)
                || e is Rebar rebar && rebar.GetRebarConstraintsManager().GetAllConstrainedHandles()
                    .Any(h => rebar.GetRebarConstraintsManager().GetCurrentConstraintOnHandle(h).GetTargetElement()?.Id == element.Id))
            .Select(e => e.Id).ToList();

        public static string FormatUnits(Units units, ForgeTypeId specTypeId, double value, bool forEditing, bool appendUnitSymbol) =>
            UnitFormatUtils.Format(units, specTypeId, value, forEditing, new FormatValueOptions { AppendUnitSymbol = appendUnitSymbol });

        /// <summary>The normal of the bars' plane: the set's distribution direction.</summary>
        public static bool GetBarBendingPlaneNormalAtIndex(Element reinforcementElement, int barPositionIndex, out XYZ normal)
        {
            normal = AsRebar(reinforcementElement).DistributionDirection;
            return true;
        }

        public static IList<Curve> GetReinforcementCurvesAsInFamily(Element reinforcementElement, bool suppressHooks, ReinforcementFilletingOptions filletingOptions,
            MultiplanarOption multiplanarOption, int barPositionIndex) =>
            AsRebar(reinforcementElement).GetCenterlineCurves(false, suppressHooks, true, multiplanarOption, barPositionIndex);

        /// <summary>The bar's curves where the bar stands in the set.</summary>
        public static IList<Curve> GetTransformedCenterlineCurvesAtIndex(Element reinforcementElement, bool adjustForSelfIntersection, bool suppressHooks,
            ReinforcementFilletingOptions filletingOptions, MultiplanarOption multiplanarOption, int barPositionIndex)
        {
            var rebar = AsRebar(reinforcementElement);
            var position = rebar.GetShapeDrivenAccessor().GetBarPositionTransform(barPositionIndex);
            return rebar.GetCenterlineCurves(adjustForSelfIntersection, suppressHooks, true, multiplanarOption, barPositionIndex).Select(c => c.CreateTransformed(position)).ToList();
        }

        public static ElementId GetHookAtIndexAtEnd(Element reinforcementElement, int barPositionIndex, int end) => AtEnd(reinforcementElement, "Hook", end);

        public static ElementId GetCrankAtIndexAtEnd(Element reinforcementElement, int barPositionIndex, int end) => AtEnd(reinforcementElement, "Crank", end);

        public static ElementId GetEndTreatmentAtIndexAtEnd(Element reinforcementElement, int barPositionIndex, int end) => AtEnd(reinforcementElement, "EndTreatment", end);

        public static ElementId GetRebarShapeIdAtIndex(Element reinforcementElement, int barPositionIndex) =>
            AsRebar(reinforcementElement).ParameterStore.TryGetValue("RebarShapeId", out var id) && id is ElementId shapeId ? shapeId : ElementId.InvalidElementId;

        public static bool RebarShapeMatchesCurvesOfOneBar(RebarShape rebarShape, Element reinforcementElement, int barPositionIndex) =>
            GetRebarShapeIdAtIndex(reinforcementElement, barPositionIndex) == rebarShape.Id;

        /// <summary>The straight length of the crank at this end, as the set's bar type gives it for the crank's type.</summary>
        public static double GetCrankStraightLengthAtEnd(Element reinforcementElement, int end) =>
            BarType(reinforcementElement).GetCrankStraightLength(AtEnd(reinforcementElement, "Crank", end));

        public static double GetCrankLengthAtEnd(Element reinforcementElement, int end) =>
            BarType(reinforcementElement).GetCrankLength(AtEnd(reinforcementElement, "Crank", end));

        public static IList<Curve> AddHooksToCurves(Document document, IList<Curve> curveChain, RebarBendData rebarBendData, RebarShapeMultiplanarDefinition multiplanarDefinition) => throw NoEngine();

        public static Curve ComputeFilletBetweenCurves(Curve firstCurve, Curve secondCurve, double filletRadius) => throw NoEngine();

        public static RebarBendData GetBendDataAtIndex(Element reinforcementElement, int barPositionIndex) => throw NoEngine();

        public static GeometryObject GetFullGeometryForCenterlinesForView(IList<Curve> curves, View view, Element reinforcementElement, int barPositionIndex,
            ElementId projectionGraphicsStyle, ElementId cutGraphicsStyle, bool testInViewVisibility, bool drawRibbon) => throw NoEngine();

        public static double GetHookLengthAtIndex(Element reinforcementElement, int barPositionIndex, int end) => throw NoEngine();

        public static double GetTerminationRotationAngleAtIndexAtEnd(Element reinforcementElement, int barPositionIndex, int end) => throw NoEngine();

        public static ParameterValue GetParameterValueAtIndex(Element reinforcementElement, int barPositionIndex, ElementId parameterId) => throw NoEngine();

        public static Curve GetReferenceLineForMeasuringSegment(int segmentIndex, bool atStart, IList<Curve> centerlines, XYZ barPlaneNormal, double barDiameter,
            double outOfPlaneBendDiameter, ElementId hookAtStart, ElementId hookAtEnd) => throw NoEngine();

        public static IList<RebarShapeListeningDimension> GetListeningDimensions(RebarShapeDefinitionBySegments definition) => throw NoEngine();

        public static IList<Curve> AddCrankToCurves(IList<Curve> curveChain, RebarBendData rebarBendData) => throw NoEngine();

        public static RebarBendData ScaleCrankDimensions(RebarBendData rebarBendData, double scalingFactor, double filletRadius) => throw NoEngine();

        private static Rebar AsRebar(Element element) => element as Rebar ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The element is not a rebar set.");

        private static ElementId AtEnd(Element element, string what, int end) =>
            AsRebar(element).ParameterStore.TryGetValue(what + (end == 0 ? "AtStart" : "AtEnd"), out var id) && id is ElementId elementId ? elementId : ElementId.InvalidElementId;

        private static RebarBarType BarType(Element element) =>
            element.Document.GetElement(element.ParameterStore.TryGetValue("BarTypeId", out var id) ? id as ElementId : null) as RebarBarType
            ?? throw new Autodesk.Revit.Exceptions.InvalidOperationException("The rebar set has no bar type.");

        private static NotSupportedException NoEngine() => new NotSupportedException("The host stand-in has no rebar geometry engine.");
    }
}
