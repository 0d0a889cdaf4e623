// Stand-in for the host's API: the host's drawing of bending details (text, dimensions, tick marks, graphics groups). The stand-in has no
// drawing engine: it measures curves, and the rest says so.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Structure
{
    public static class BendingDetailInternals
    {
        /// <summary>The box around a curve's end points (a line's whole extent); the host's graphics have no outline here.</summary>
        public static Outline ComputeOutlineInView(GeometryObject geometryObject, View view)
        {
            if (!(geometryObject is Curve curve))
            {
                throw NoDrawing();
            }
            var outline = new Outline(curve.GetEndPoint(0), curve.GetEndPoint(0));
            outline.AddPoint(curve.GetEndPoint(1));
            return outline;
        }

        public static GeometryObject CreateTextGeometryObject(string text, Document document, ElementId textStyleOwnerId, string fontName, double height, Color fontColor,
            double modelToSheetScale, XYZ position, XYZ baseDirection, XYZ upDirection, HorizontalTextAlignment horizontalAlignment, VerticalTextAlignment verticalAlignment) => throw NoDrawing();

        public static double GetTextWidth(GeometryObject text) => throw NoDrawing();

        public static void AlterDimensionGraphics(bool adjustTextSide, bool centerAlternativeText, Curve dimensionCurve, XYZ outsideDirection, string contentText,
            string contentAlternateText, Document document, double modelToSheetScale, bool removeAllButText, GeometryObject dimensionGraphics) => throw NoDrawing();

        public static void TransformGNode(Transform transform, GeometryObject node) => throw NoDrawing();

        public static void MoveTextWithVec(XYZ moveVector, bool moveWithHalfOfWidth, GeometryObject groupWithTexts) => throw NoDrawing();

        public static void MoveTextAtTheEndOfLine(Line line, int lineEnd, GeometryObject groupWithTexts) => throw NoDrawing();

        public static GeometryObject GetTickMarkGeometry(View view, XYZ position, XYZ direction, XYZ normal, DimensionType dimensionType, double modelToSheetScale,
            ElementId graphicsStyleId) => throw NoDrawing();

        public static GeometryObject CreateGGroup(IList<GeometryObject> objects) => throw NoDrawing();

        public static void UpdateTagPositionForRealisticBendingDetail(ElementId bendingDetailId, ElementId viewId, Document document) => throw NoDrawing();

        /// <summary>The bending details of a reinforcement element: elements whose "ReinforcementElementId" names it.</summary>
        public static ISet<ElementId> GetAssociatedBendingDetails(Document document, ElementId reinforcementElementId) =>
            new HashSet<ElementId>(document.AllElements.Where(e => e.ParameterStore.TryGetValue("ReinforcementElementId", out var id) && reinforcementElementId.Equals(id)).Select(e => e.Id));

        private static NotSupportedException NoDrawing() => new NotSupportedException("The host stand-in has no drawing engine for bending detail graphics.");
    }
}
