using System;
using System.Collections.Generic;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace ReinforcementUtilities
{
    /// <summary>
    /// Static facade that forwards bending detail graphics and rebar shape queries to the Revit
    /// API, so callers in this add-in use one class instead of several API namespaces.
    /// </summary>
    public static class BendingDetailInternals
    {
        /**
         * Compute the outline of the given (visible) graphics object in the given view
         * by filtering on the graphics styles that are displayed in the view.
         * Fallback on the BoundingBoxXYZ if visible outline can't be computed because of an issue.
         */
        public static Outline ComputeOutlineInView(GeometryObject geometryObject, View view)
        {
            // The fully qualified name is required because this class has the same simple name as
            // the Revit API class it forwards to.
            return Autodesk.Revit.DB.Structure.BendingDetailInternals.ComputeOutlineInView(geometryObject, view);
        }

        /* Create the text geometry object used in the annotation tags. */
        public static GeometryObject CreateTextGeometryObject(string strText, Document doc,
            ElementId textStyleOwnerId,
            string fontName, double height, Color fontColor, double modelToSheetScale,
            XYZ position,
            XYZ baseDirection, XYZ upDirection,
            HorizontalTextAlignment horizontalAlignment, VerticalTextAlignment verticalAlignment)
        {
            return Autodesk.Revit.DB.Structure.BendingDetailInternals.CreateTextGeometryObject(strText, doc, textStyleOwnerId,
                fontName, height, fontColor, modelToSheetScale, position, baseDirection, upDirection,
                horizontalAlignment, verticalAlignment);
        }

        /* Get the width of a text GeometryObject. */
        public static double GetTextWidth(GeometryObject text)
        {
            return Autodesk.Revit.DB.Structure.BendingDetailInternals.GetTextWidth(text);
        }

        /* Create the linear dimension geometry for a bending detail's segment, including the given text overrides. */
        public static GeometryObject CreateLinearDimension(View view, DimensionType dimensionType,
            IList<Line> dimensionReferences, Line extensionLine, IList<string> textOverrides)
        {
            // Text overrides are indexed by dimension segment, so textOverrides[i] applies to
            // segment i.
            LinearDimensionGeometryOptions options = LinearDimensionGeometryOptions.Create(view, dimensionType,
                dimensionReferences, extensionLine);
            // An empty string means "keep the measured value" and is skipped, so a list like {"",
            // "A"} overrides only segment 1. A null entry is not skipped.
            for (int i = 0; i < textOverrides.Count; i++)
                if (textOverrides[i] != "")
                    options.SetTextOverrideForSegment(textOverrides[i], i);

            return Dimension.GenerateDimensionGeometry(options);
        }

        /* Create the angular dimension geometry for a bending detail's segment, using the given text override. */
        public static GeometryObject CreateAngularDimension(View view, DimensionType dimensionType,
            Arc dimArc, Line firstRef, Line secondRef, string textOverride)
        {
            AngularDimensionGeometryOptions options =
                AngularDimensionGeometryOptions.Create(view, dimensionType, dimArc, firstRef, secondRef);
            // An empty string leaves the measured text. Angular, radial, diameter and arc length
            // dimensions have a single segment, so the override always goes to index 0.
            if (textOverride != "")
                options.SetTextOverrideForSegment(textOverride, 0);

            return Dimension.GenerateDimensionGeometry(options);
        }

        /* Create the radial dimension geometry for a bending detail's segment, using the given text override. */
        public static GeometryObject CreateRadialDimension(View view, DimensionType dimensionType, Arc dimArc,
            XYZ dimOrigin, string textOverride)
        {
            RadialDimensionGeometryOptions options =
                RadialDimensionGeometryOptions.Create(view, dimensionType, dimArc, dimOrigin);
            if (textOverride != "")
                options.SetTextOverrideForSegment(textOverride, 0);

            return Dimension.GenerateDimensionGeometry(options);
        }

        /* Create the diameter dimension geometry for a bending detail's segment, using the given text override. */
        public static GeometryObject CreateDiameterDimension(View view, DimensionType dimensionType, Arc dimArc,
            XYZ dimOrigin, string textOverride)
        {
            DiameterDimensionGeometryOptions options =
                DiameterDimensionGeometryOptions.Create(view, dimensionType, dimArc, dimOrigin);
            if (textOverride != "")
                options.SetTextOverrideForSegment(textOverride, 0);

            return Dimension.GenerateDimensionGeometry(options);
        }

        /* Create the arc length dimension geometry for a bending detail's segment, using the given text override. */
        public static GeometryObject CreateArcLengthDimension(View view, DimensionType dimensionType,
            Arc extensionArc, Arc referenceArc, Line firstRef, Line secondRef, string textOverride)
        {
            ArcLengthDimensionGeometryOptions options = ArcLengthDimensionGeometryOptions.Create(view, dimensionType,
                extensionArc, referenceArc, firstRef, secondRef);
            if (textOverride != "")
                options.SetTextOverrideForSegment(textOverride, 0);

            return Dimension.GenerateDimensionGeometry(options);
        }

        /* Alter dimension graphics, changing dimension label placement (adjustTextSide) and/or setting alternate text in the middle (centerAlternativeText). */
        public static void AlterDimensionGraphics(bool adjustTextSide, bool centerAlternativeText,
            Curve dimensionCurve, XYZ outsideDir,
            string contentText, string contentAlternateText,
            Document doc, double modelToSheetScale, bool removeAllButText, GeometryObject dimGraphics)
        {
            // The dimension graphics are passed as dimGraphics and changed by the callee rather
            // than returned, so callers keep using the same object afterwards.
            Autodesk.Revit.DB.Structure.BendingDetailInternals.AlterDimensionGraphics(adjustTextSide, centerAlternativeText,
                dimensionCurve, outsideDir, contentText, contentAlternateText, doc, modelToSheetScale, removeAllButText,
                dimGraphics);
        }

        /* Transform a GNode. */
        public static void TransformGNode(Transform trf, GeometryObject gnode)
        {
            Autodesk.Revit.DB.Structure.BendingDetailInternals.TransformGNode(trf, gnode);
        }

        /* Move texts in a group by the given vector. The texts are aligned to the left of the line with the given offset. */
        public static void MoveTextWithVec(XYZ moveVec, bool moveWithHalfOfWidth, GeometryObject groupWithTexts)
        {
            Autodesk.Revit.DB.Structure.BendingDetailInternals.MoveTextWithVec(moveVec, moveWithHalfOfWidth, groupWithTexts);
        }

        /* Move texts at the end of the given line along the given vector */
        public static void MoveTextAtTheEndOfLine(Line line, int lineEnd, GeometryObject groupWithTexts)
        {
            Autodesk.Revit.DB.Structure.BendingDetailInternals.MoveTextAtTheEndOfLine(line, lineEnd, groupWithTexts);
        }

        /* Tell if a given debug mode is set */
        public static bool IsDebugModeSet(string strDebugModeName)
        {
            // The debug mode is looked up by name on the application; an unknown name is passed
            // through unchanged.
            return Application.IsDebugModeSet(strDebugModeName);
        }

        /* Get the params which formula is dependent for each end hook */
        public static IList<ElementId> GetParamsDefinedByHookFormulasAtEnd(RebarShape shape, int iEnd)
        {
            // iEnd selects which end of the bar shape is queried, and is passed straight through
            // to the shape.
            return shape.GetParamsDefinedByHookFormulasAtEnd(iEnd);
        }

        /* Get the params defined by crank length formulas for a given end */
        public static IList<ElementId> GetParamsDefinedByCrankLengthFormulas(RebarShape shape, int iEnd)
        {
            return shape.GetParamsDefinedByCrankLengthFormulas(iEnd);
        }

        /* Get the params defined by crank angled length formulas for a given end */
        public static IList<ElementId> GetParamsDefinedByCrankAngledLengthFormulas(RebarShape shape, int iEnd)
        {
            return shape.GetParamsDefinedByCrankAngledLengthFormulas(iEnd);
        }

        /* Get the params defined by crank offset length formulas for a given end */
        public static IList<ElementId> GetParamsDefinedByCrankOffsetLengthFormulas(RebarShape shape, int iEnd)
        {
            return shape.GetParamsDefinedByCrankOffsetLengthFormulas(iEnd);
        }

        /* Get the params defined by crank straight length formulas for a given end */
        public static IList<ElementId> GetParamsDefinedByCrankStraightLengthFormulas(RebarShape shape, int iEnd)
        {
            return shape.GetParamsDefinedByCrankStraightLengthFormulas(iEnd);
        }

        /// <summary>
        /// The spiral queries return a single parameter id, while the hook and crank queries return
        /// a list per end.
        /// </summary>
        public static ElementId GetParamDefinedBySpiralHeightFormula(RebarShape shape)
        {
            return shape.GetParamDefinedBySpiralHeightFormula();
        }

        public static ElementId GetParamDefinedBySpiralPitchFormula(RebarShape shape)
        {
            return shape.GetParamDefinedBySpiralPitchFormula();
        }

        public static ElementId GetParamDefinedBySpiralDiameterFormula(RebarShape shape)
        {
            return shape.GetParamDefinedBySpiralDiameterFormula();
        }

        /// <summary>
        /// The tick mark is built from the dimension type and scaled by modelToSheetScale, so its
        /// sheet size does not depend on the view scale.
        /// </summary>
        public static GeometryObject GetTickMarkGeometry(View view, XYZ position, XYZ direction, XYZ normal,
            DimensionType dimType, double modelToSheetScale, ElementId graphicsStyleId)
        {
            return Autodesk.Revit.DB.Structure.BendingDetailInternals.GetTickMarkGeometry(view, position, direction, normal, dimType,
                modelToSheetScale, graphicsStyleId);
        }

        /// <summary>
        /// Augmented geometry transforms are keyed by element, server Guid and external geometry
        /// id. A transform set under one Guid is not seen under another.
        /// </summary>
        public static Transform GetAugmentedGeometryTransform(Element element, Guid serverGuid,
            ExternalGeometryId externalGeometryId)
        {
            return GeometryAugmentationRegistry.GetAugmentedGeometryTransform(element, serverGuid, externalGeometryId);
        }

        public static void SetAugmentedGeometryTransform(Element element, Guid serverGuid,
            ExternalGeometryId externalGeometryId, Transform transform)
        {
            GeometryAugmentationRegistry.SetAugmentedGeometryTransform(element, serverGuid, externalGeometryId,
                transform);
        }

        /// <summary>
        /// This clears every transform the given server stored on the element, not just one
        /// geometry id.
        /// </summary>
        public static void ResetAllAugmentedGeometryTransforms(Element element, Guid serverGuid)
        {
            GeometryAugmentationRegistry.ResetAllAugmentedGeometryTransforms(element, serverGuid);
        }

        public static void SetAugmentedGeometryCoordinateSystem(Element element, Guid serverGuid,
            Transform coordinateSystem)
        {
            GeometryAugmentationRegistry.SetAugmentedGeometryCoordinateSystem(element, serverGuid, coordinateSystem);
        }

        public static Transform GetAugmentedGeometryCoordinateSystem(Element element, Guid serverGuid)
        {
            return GeometryAugmentationRegistry.GetAugmentedGeometryCoordinateSystem(element, serverGuid);
        }

        public static void ResetAugmentedGeometryCoordinateSystem(Element element, Guid serverGuid)
        {
            GeometryAugmentationRegistry.ResetAugmentedGeometryCoordinateSystem(element, serverGuid);
        }

        /// <summary>
        /// Wraps the objects in one group node, so they can be moved or transformed together as a
        /// single GeometryObject.
        /// </summary>
        public static GeometryObject GroupGeometryObjects(IList<GeometryObject> objects)
        {
            return Autodesk.Revit.DB.Structure.BendingDetailInternals.CreateGGroup(objects);
        }

        /// <summary>
        /// Update the tag position given a matching Realistic Bending Detail. This method is called after modifying some existing realistic bending details.
        /// </summary>
        /// <param name="bendingDetailId"> The Id of the modified realistic bending detail.</param>
        /// <param name="viewId"> The view id in which the realistic bending leader line is created </param>
        /// <param name="ADocument"> The document that contains the modified realistic bending detail </param>
        public static void UpdateTagPositionForRealisticBendingDetail(ElementId bendingDetailId, ElementId viewId,
            Document ADocument)
        {
            // Call this after a realistic bending detail is modified, so its tag in the given view
            // follows the new geometry.
            Autodesk.Revit.DB.Structure.BendingDetailInternals.UpdateTagPositionForRealisticBendingDetail(bendingDetailId, viewId,
                ADocument);
        }

        /// <summary>
        /// Get a set containing all the Bending Detail elements that have been associated with a given reinforcement.
        /// </summary>
        public static ISet<ElementId> GetAssociatedBendingDetails(Document document, ElementId reinforcementElemId)
        {
            return Autodesk.Revit.DB.Structure.BendingDetailInternals.GetAssociatedBendingDetails(document, reinforcementElemId);
        }
    }
}
