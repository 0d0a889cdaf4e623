/*
 * A static adapter over ReinforcementUtils and the Revit rebar API for reading per-bar data,
 * building geometry and editing splices and constraints. Most methods pass their arguments
 * straight through. The others reshape the data: an out parameter becomes a tuple, a filleting
 * enum is mapped, geometry is wrapped with usage flags before it goes into a container, and
 * listening dimensions are copied into ListeningDimensionInfo records. No state is held, so calls
 * may come in any order. FindMatchingTargetConstraint uses AreConstraintTargetsTheSame to pick a
 * candidate, and it can change that candidate in place.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace ReinforcementUtilities
{
    public static class ReinfUtilitiesWrapper
    {
        public static IList<Curve> AddHooksToCurves(Document document, IList<Curve> curveChain, RebarBendData rebarBendData, RebarShapeMultiplanarDefinition pMultiplanarDefinition)
        {
          return ReinforcementUtils.AddHooksToCurves(document, curveChain, rebarBendData, pMultiplanarDefinition);
        }

        public static Curve ComputeFilletBetweenCurves(Curve firstCurve, Curve secondCurve, double filletRadius)
        {
          return ReinforcementUtils.ComputeFilletBetweenCurves(firstCurve, secondCurve, filletRadius);
        }

        /// <summary>
        /// Turns the out-parameter call into a tuple. The normal is returned as the call left it,
        /// even when success is false, so callers should check success first.
        /// </summary>
        public static (bool success, XYZ normal) GetBarBendingPlaneNormalAtIndex(Element reinforcementElement, int barPositionIndex)
        {
          XYZ normal;
          bool success = ReinforcementUtils.GetBarBendingPlaneNormalAtIndex(reinforcementElement, barPositionIndex, out normal);
          return (success, normal);
        }
        public static RebarBendData GetBendDataAtIndex(Element reinforcementElement, int barPositionIndex)
        {
            return ReinforcementUtils.GetBendDataAtIndex(reinforcementElement, barPositionIndex);
        }
        /// <summary>
        /// The end value is passed through unchanged to select which end of the bar is read. The
        /// same holds for the other AtIndexAtEnd and end-based readers below.
        /// </summary>
        public static ElementId GetEndTreatmentAtIndexAtEnd(Element reinforcementElement, int barPositionIndex, int end)
        {
          return ReinforcementUtils.GetEndTreatmentAtIndexAtEnd(reinforcementElement, barPositionIndex, end);
        }

        /// <summary>
        /// Wraps one geometry object under geometryId and adds it to the container. Usage starts as
        /// Visible and is replaced by Visible plus Selectable when referencable is true, so the
        /// object always ends up visible.
        /// </summary>
        public static void AddGeometryObjectToExternallyTaggedNonBReps(ExternallyTaggedNonBReps container, ExternalGeometryId geometryId, GeometryObject geometryObject, bool referencable)
        {
          AugmentationGeometryObject augmentationObject = new AugmentationGeometryObject(geometryId, geometryObject);
          augmentationObject.SetUsage(Autodesk.Revit.DB.ExternallyTaggedNonBRepUsage.Visible);
          if (referencable)
            augmentationObject.SetUsage(Autodesk.Revit.DB.ExternallyTaggedNonBRepUsage.Visible | Autodesk.Revit.DB.ExternallyTaggedNonBRepUsage.Selectable);
          container.Add(augmentationObject);
        }

        /// <summary>
        /// Same as the single-object version, but the whole list goes into one augmentation object,
        /// so every object in it shares one geometryId and one usage setting.
        /// </summary>
        public static void AddGeometryObjectsToExternallyTaggedNonBReps(ExternallyTaggedNonBReps container, ExternalGeometryId geometryId, IList<GeometryObject> geometryObject, bool referencable)
        {
          AugmentationGeometryObject augmentationObject = new AugmentationGeometryObject(geometryId, geometryObject);
          augmentationObject.SetUsage(Autodesk.Revit.DB.ExternallyTaggedNonBRepUsage.Visible);
          if (referencable)
            augmentationObject.SetUsage(Autodesk.Revit.DB.ExternallyTaggedNonBRepUsage.Visible | Autodesk.Revit.DB.ExternallyTaggedNonBRepUsage.Selectable);
          container.Add(augmentationObject);
        }

        /// <summary>
        /// Builds the full centerline geometry for the view and adds it with referencable set to
        /// true. Geometry added this way is therefore always selectable, and the caller has no
        /// option to turn that off.
        /// </summary>
        public static void AddGeometryForCenterlinesForViewToExternallyTaggedNonBReps(ExternallyTaggedNonBReps container, ExternalGeometryId geometryId, IList<Curve> curves, Autodesk.Revit.DB.View view, Element reinforcementElement, int barPositionIndex, ElementId projectionGraphicsStyle, ElementId cutGraphicsStyle, bool testInViewVisibility, bool drawRibbon)
        {
          GeometryObject geometryForCenterlinesForView = ReinforcementUtils.GetFullGeometryForCenterlinesForView(curves, view, reinforcementElement, barPositionIndex, projectionGraphicsStyle, cutGraphicsStyle, testInViewVisibility, drawRibbon);
          ReinfUtilitiesWrapper.AddGeometryObjectToExternallyTaggedNonBReps(container, geometryId, geometryForCenterlinesForView, true);
        }

        public static ElementId GetHookAtIndexAtEnd(Element reinforcementElement, int barPositionIndex, int end)
        {
            return ReinforcementUtils.GetHookAtIndexAtEnd(reinforcementElement, barPositionIndex, end);
        }

        public static double GetHookLengthAtIndex(Element reinforcementElement, int barPositionIndex, int end)
        {
            return ReinforcementUtils.GetHookLengthAtIndex(reinforcementElement, barPositionIndex, end);
        }

        public static double GetTerminationRotationAngleAtIndexAtEnd(Element reinforcementElement, int barPositionIndex, int end)
        {
            return ReinforcementUtils.GetTerminationRotationAngleAtIndexAtEnd(reinforcementElement, barPositionIndex, end);
        }

        public static ParameterValue GetParameterValueAtIndex(Element reinforcementElement, int barPositionIndex, ElementId parameterId)
        {
            return ReinforcementUtils.GetParameterValueAtIndex(reinforcementElement, barPositionIndex, parameterId);
        }

        public static ElementId GetRebarShapeIdAtIndex(Element reinforcementElement, int barPositionIndex)
        {
            return ReinforcementUtils.GetRebarShapeIdAtIndex(reinforcementElement, barPositionIndex);
        }

        /// <summary>
        /// The filleting option is converted to ReinforcementFilletingOptions by
        /// toReinforcementFilletingOptions before the call. All other arguments pass through
        /// unchanged.
        /// </summary>
        public static IList<Curve> GetReinforcementCurvesAsInFamily(
            Element reinforcementElement,
            bool suppressHooks,
            RVTReinforcementFilletingOptions filletingOption,
            MultiplanarOption multiplanarOption,
            int barPositionIndex)
        {
            return ReinforcementUtils.GetReinforcementCurvesAsInFamily(reinforcementElement, suppressHooks,
                toReinforcementFilletingOptions(filletingOption), multiplanarOption, barPositionIndex);
        }

        /// <summary>
        /// Uses the same filleting conversion as GetReinforcementCurvesAsInFamily.
        /// adjustForSelfIntersection and the other flags are forwarded as given.
        /// </summary>
        public static IList<Curve> GetTransformedCenterlineCurvesAtIndex(
            Element reinforcementElement,
            bool adjustForSelfIntersection,
            bool suppressHooks,
            RVTReinforcementFilletingOptions filletingOption,
            MultiplanarOption multiplanarOption,
            int barPositionIndex)
        {
            return ReinforcementUtils.GetTransformedCenterlineCurvesAtIndex(reinforcementElement,
                adjustForSelfIntersection, suppressHooks, toReinforcementFilletingOptions(filletingOption),
                multiplanarOption, barPositionIndex);
        }

        public static bool RebarShapeMatchesCurvesOfOneBar(RebarShape rebarShape, Element reinforcementElement,
            int barPositionIndex)
        {
            return ReinforcementUtils.RebarShapeMatchesCurvesOfOneBar(rebarShape, reinforcementElement,
                barPositionIndex);
        }
        
        /// <summary>
        /// Maps IncludeDrawnArcs and ExplodeDrawnArcs to the enum members of the same name. Every
        /// other value, including one cast from an unlisted integer, falls through to
        /// DoNotIncludeDrawnArcs.
        /// </summary>
        static ReinforcementFilletingOptions toReinforcementFilletingOptions(RVTReinforcementFilletingOptions options)
        {
          if (options == RVTReinforcementFilletingOptions.IncludeDrawnArcs)
            return ReinforcementFilletingOptions.IncludeDrawnArcs;
          return options == RVTReinforcementFilletingOptions.ExplodeDrawnArcs ? ReinforcementFilletingOptions.ExplodeDrawnArcs : ReinforcementFilletingOptions.DoNotIncludeDrawnArcs;
        }

        /// <summary>
        /// An extension method that returns the shape's HasOnlyPerpendicularSegments property
        /// unchanged.
        /// </summary>
        public static bool HasOnlyPerpendicularSegments(this RebarShape shape)
        {
            return shape.HasOnlyPerpendicularSegments;
        }

        public static Curve GetReferenceLineForMeasuringSegment(int segmentIdx, bool atStart, IList<Curve> centerlines,
            XYZ barPlaneNormal, double barDiameter, double outOfPlaneBendDiameter,
            ElementId hookAtStart, ElementId hookAtEnd)
        {
            return ReinforcementUtils.GetReferenceLineForMeasuringSegment(segmentIdx, atStart, centerlines,
                barPlaneNormal,
                barDiameter, outOfPlaneBendDiameter, hookAtStart, hookAtEnd);
        }

        /// <summary>
        /// Returns an empty list, never null, when the shape's definition is not
        /// RebarShapeDefinitionBySegments. Otherwise it returns one record for each non-null
        /// listening dimension, in the order ReinforcementUtils gives them.
        /// </summary>
        public static IList<ListeningDimensionInfo> GetListeningDimensionInfos(RebarShape shape)
        {
            IList<ListeningDimensionInfo> ret = new List<ListeningDimensionInfo>();

            if (!(shape.GetRebarShapeDefinition() is RebarShapeDefinitionBySegments rebarShapeDefinition))
                return ret;

            var rebarShapeListeningDimensions = ReinforcementUtils.GetListeningDimensions(rebarShapeDefinition);

            foreach (var rebarShapeListeningDimension in rebarShapeListeningDimensions)
            {
                // Null entries are skipped, so the result can hold fewer records than the source
                // sequence.
                if (rebarShapeListeningDimension is null)
                    continue;
                // Each two-ended reading uses index 0 for the start field and index 1 for the end
                // field.
                var listeningDimInfo = new ListeningDimensionInfo
                {
                    paramId = rebarShapeListeningDimension.GetParamId(),
                    vertexIdAtStart = rebarShapeListeningDimension.GetVertexId(0),
                    vertexIdAtEnd = rebarShapeListeningDimension.GetVertexId(1),
                    edgeIdAtStart = rebarShapeListeningDimension.GetEdgeId(0),
                    edgeIdAtEnd = rebarShapeListeningDimension.GetEdgeId(1),
                    dimDir = rebarShapeListeningDimension.GetDir(),
                    refTypeAtStart = rebarShapeListeningDimension.GetEndRefType(0),
                    refTypeAtEnd = rebarShapeListeningDimension.GetEndRefType(1),
                    refOnEgdeAtStart = rebarShapeListeningDimension.GetEnd(0),
                    refOnEgdeAtEnd = rebarShapeListeningDimension.GetEnd(1)
                };

                ret.Add(listeningDimInfo);
            }

            return ret;
        }

        /// <summary>
        /// Forwards to IsBarIncluded, so a position counts as existing exactly when that call
        /// reports the bar as included.
        /// </summary>
        public static bool DoesBarExistAtPosition(Element reinforcementElement, int barPositionIndex)
        {
            return ReinforcementUtils.IsBarIncluded(reinforcementElement, barPositionIndex);
        }

        public static int GetNumberOfBarPositions(Element reinforcementElement)
        {
            return ReinforcementUtils.GetNumberOfBarPositions(reinforcementElement);
        }

        /// <summary>
        /// Creates the splice info from the child id, direction flag, splice type and line
        /// position, then stores it on parentRebar at parentRebarEnd.
        /// </summary>
        public static void SetSpliceInfo(Rebar parentRebar, ElementId childRebarId,
            int parentRebarEnd,
            bool spliceDirParallelToDistribPath, ElementId spliceTypeId, RebarSplicePosition spliceLinePos)
        {
            parentRebar.SetSpliceInformation(
                RebarSplice.CreateSpliceInfo(childRebarId, spliceDirParallelToDistribPath, spliceTypeId,
                    spliceLinePos),
                parentRebarEnd);
        }

        /// <summary>
        /// Passing null splice info to SetSpliceInformation clears whatever splice was set at that
        /// end of the parent rebar.
        /// </summary>
        public static void SetNullSpliceInfo(Rebar parentRebar, int parentRebarEnd)
        {
            parentRebar.SetSpliceInformation(null, parentRebarEnd);
        }

        public static bool IsSpliceDirectionParallelToDistributionPath(RebarSplice spliceInfo)
        {
            return spliceInfo.SpliceDirParallelToDistribPath;
        }

        public static ElementId GetCrankAtIndexAtEnd(Element reinforcementElement, int barPositionIndex, int end)
        {
            return ReinforcementUtils.GetCrankAtIndexAtEnd(reinforcementElement, barPositionIndex, end);
        }

        public static IList<Curve> AddCrankToCurves(IList<Curve> curveChain, RebarBendData rebarBendData)
        {
            return ReinforcementUtils.AddCrankToCurves(curveChain, rebarBendData);
        }

        public static RebarBendData ScaleCrankDimensions(RebarBendData rebarBendData, double scalingFactor,
            double filletRadius)
        {
            return ReinforcementUtils.ScaleCrankDimensions(rebarBendData, scalingFactor, filletRadius);
        }

        /// <summary>
        /// Unlike the AtIndex readers, this takes no bar position; only the element and the end are
        /// passed on.
        /// </summary>
        public static double GetCrankLength(Element reinforcementElement, int end)
        {
            return ReinforcementUtils.GetCrankLengthAtEnd(reinforcementElement, end);
        }

        public static double GetCrankStraightLength(Element reinforcementElement, int end)
        {
            return ReinforcementUtils.GetCrankStraightLengthAtEnd(reinforcementElement, end);
        }

        /// <summary>
        /// Scans possibleConstraints in order and returns the first whose targets match
        /// originalConstr, or null when none match or the list is empty. For a match that points to
        /// another rebar's body rather than a bend, the original's settings are copied onto the
        /// returned constraint, so the candidate is changed in place.
        /// </summary>
        public static RebarConstraint FindMatchingTargetConstraint(RebarConstraint originalConstr,
            IList<RebarConstraint> possibleConstraints)
        {
            foreach (var constraint in possibleConstraints)
            {
                if (AreConstraintTargetsTheSame(originalConstr, constraint))
                {
                    // The copy only happens when the original's target element is a Rebar. A match
                    // that fails this test is still returned, just unchanged.
                    if (originalConstr.GetTargetElement() is Rebar rebarTarget && constraint.IsToOtherRebar() &&
                        !constraint.TargetIsBarBend() && !constraint.TargetIsHookBend())
                    {
                        // Binding is copied unless the target rebar uses NumberWithSpacing and the
                        // original constraint is of the ClearBarSpacing type. In that one case the
                        // candidate keeps its own binding.
                        if (rebarTarget.LayoutRule != RebarLayoutRule.NumberWithSpacing ||
                            originalConstr.GetTargetRebarConstraintType() !=
                            TargetRebarConstraintType.ClearBarSpacing)
                            constraint.SetToBindHandleWithTarget(originalConstr.IsBindingHandleWithTarget());

                        // The clear-spacing flag is copied only for constraints that do not
                        // constrain the rebar ends. The distance is copied in every case that
                        // reaches this branch.
                        if (!constraint.ConstrainsRebarEnds())
                            constraint.SetToUseClearBarSpacing(originalConstr.IsUsingClearBarSpacing());
                        constraint.SetDistanceToTargetRebar(originalConstr.GetDistanceToTargetRebar());
                    }
                    return constraint;
                }
            }

            return null;
        }

        /// <summary>
        /// Decides whether two constraints target the same thing by checking, in turn, the target
        /// count, the constraint type, the target element id, the rebar-specific details and the
        /// host-face or cover details. Each check that differs returns false straight away.
        /// </summary>
        static bool AreConstraintTargetsTheSame(RebarConstraint rc1, RebarConstraint rc2)
        {
            // A null argument always gives false, so two nulls are never treated as matching.
            if (rc1 is null || rc2 is null)
                return false;

            if (rc1.NumberOfTargets != rc2.NumberOfTargets)
                return false;

            if (rc1.GetConstraintType() != rc2.GetConstraintType())
                return false;

            if (rc1.GetTargetElement().Id != rc2.GetTargetElement().Id)
                return false;

            // Only rc1's kind is tested. Because the constraint types were already found equal,
            // rc2 is treated as the same kind.
            if (rc1.IsToOtherRebar())
            {
                if (rc1.GetTargetRebarConstraintType() != rc2.GetTargetRebarConstraintType())
                    return false;
                // Bend targets never match, even when both constraints target the same bend, so
                // FindMatchingTargetConstraint cannot return a constraint whose targets are a hook
                // or bar bend.
                if (rc1.TargetIsHookBend() || rc1.TargetIsBarBend())
                    return false;
                // Edge numbers are compared only when rc1's target rebar constraint type is an
                // edge type.
                if (rc1.TargetRebarConstraintTypeIsEdge() &&
                    rc1.GetTargetRebarEdgeNumber() != rc2.GetTargetRebarEdgeNumber()) 
                    return false;
            }

            if (rc1.IsToHostFaceOrCover())
            {
                // The loop bound comes from rc1. The count check above guarantees rc2 has the same
                // number of targets.
                for (int iIdx = 0; iIdx < rc1.NumberOfTargets; ++iIdx)
                {
                    // Fails when exactly one side has a cover type at this index. Two nulls pass
                    // on to the face checks.
                    if (rc1.GetTargetCoverType(iIdx) is null && rc2.GetTargetCoverType(iIdx) is not null ||
                        rc1.GetTargetCoverType(iIdx) is not null && rc2.GetTargetCoverType(iIdx) is null)
                        return false;
                    // At this point both cover types are non-null, so comparing their distances
                    // within IsAlmostEqual's tolerance is sound.
                    if (rc1.GetTargetCoverType(iIdx) is not null &&
                        !MathComparisonUtils.IsAlmostEqual(rc1.GetTargetCoverType(iIdx).CoverDistance,
                            rc2.GetTargetCoverType(iIdx).CoverDistance))
                        return false;
                    if (rc1.GetRebarConstraintTargetHostFaceType(iIdx) !=
                        rc2.GetRebarConstraintTargetHostFaceType(iIdx))
                        return false;
                    // The host face references are compared field by field: element id, reference
                    // type and linked element id. Any difference fails the match.
                    if (rc1.GetTargetHostFaceReference(iIdx).ElementId !=
                        rc2.GetTargetHostFaceReference(iIdx).ElementId)
                        return false;
                    if (rc1.GetTargetHostFaceReference(iIdx).ElementReferenceType !=
                        rc2.GetTargetHostFaceReference(iIdx).ElementReferenceType)
                        return false;
                    if (rc1.GetTargetHostFaceReference(iIdx).LinkedElementId !=
                        rc2.GetTargetHostFaceReference(iIdx).LinkedElementId)
                        return false;
                }
            }

            // The cover distance and the host-face distance are compared within tolerance only
            // when rc1 reports that kind of constraint.
            if (rc1.IsToCover() && !MathComparisonUtils.IsAlmostEqual(rc1.GetDistanceToTargetCover(),
                rc2.GetDistanceToTargetCover()))
                return false;

            if (rc1.IsFixedDistanceToHostFace() && !MathComparisonUtils.IsAlmostEqual(
                rc1.GetDistanceToTargetHostFace(),
                rc2.GetDistanceToTargetHostFace()))
                return false;

            return true;
        }
    }
}
