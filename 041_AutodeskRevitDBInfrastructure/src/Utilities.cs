using System;
using System.Linq;
using Gardenia.AlignmentCLR;

namespace Autodesk.Revit.DB.Infrastructure;

internal class Utilities
{
    /// <summary>
    /// The category must match the category the alignment DirectShapes are created with or
    /// AlignmentFilter finds nothing.
    /// </summary>
    private const BuiltInCategory AlignmentCategory = BuiltInCategory.OST_Alignments;

    #region Units

    /// <summary>
    /// Retrieves the Stationing unit type ID associated with the specified Revit document.
    /// </summary>
    /// <param name="document">The Revit document to query for unit stationing information. Cannot be null.</param>
    /// <returns>A ForgeTypeId representing the stationing unit type for the specified document.</returns>
    /// <exception cref="Autodesk.Revit.Exceptions.InvalidOperationException">Thrown if the stationing unit type cannot be retrieved from the document's unit settings.</exception>
    internal static ForgeTypeId GetStationingUnitsType(Document document)
    {
        if (document == null) throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(document));
        
        var units = document.GetUnits();
        // Either the units or the format options may come back null; both collapse to a null type
        // ID so there is a single failure path.
        var unitTypeId = units?.GetFormatOptions(SpecTypeId.Stationing)?.GetUnitTypeId();
        if (unitTypeId == null)
            throw new Autodesk.Revit.Exceptions.InvalidOperationException("Can't get unit type");

        return unitTypeId;
    }
    #endregion

    #region Coordinate Transformation

    /// <summary>
    /// Transforms a point from one coordinate system to Revit coordinates.
    /// </summary>
    /// <param name="doc">The Revit document containing the active project location</param>
    /// <param name="point">The point to transform</param>
    /// <returns>The transformed point in Revit coordinates</returns>
    internal static XYZ PointTransformedIntoRevitCoordinates(Document doc, Vec3d point)
    {
        // The total transform of the active project location maps the alignment's own coordinates
        // into Revit internal coordinates, so results change whenever the project location or its
        // position changes.
        var transform = doc.ActiveProjectLocation.GetTotalTransform();
        return transform.OfPoint(new XYZ(point.X, point.Y, point.Z));
    }

    /// <summary>
    /// Transforms a vector from one coordinate system to Revit coordinates.
    /// </summary>
    /// <param name="doc">The Revit document containing the active project location</param>
    /// <param name="vec">The vector to transform</param>
    /// <returns>The transformed vector in Revit coordinates</returns>
    internal static XYZ VecTransformedIntoRevitCoordinates(Document doc, Vec3d vec)
    {
        var transform = doc.ActiveProjectLocation.GetTotalTransform();
        // OfVector applies only the rotation part of the transform, so directions are not shifted
        // by the project origin offset.
        return transform.OfVector(new XYZ(vec.X, vec.Y, vec.Z));
    }

    /// <summary>
    /// Transforms a point from Revit coordinates to IWX coordinates.
    /// </summary>
    /// <param name="doc">The Revit document containing the active project location</param>
    /// <param name="point">The point to transform</param>
    /// <returns>The transformed point in IWX coordinates</returns>
    internal static XYZ PointTransformedIntoIWXCoordinates(Document doc, XYZ point)
    {
        // The inverse undoes the same total transform used for
        // PointTransformedIntoRevitCoordinates, so a point sent through both returns to where it
        // started.
        var transform = doc.ActiveProjectLocation.GetTotalTransform().Inverse;
        return transform.OfPoint(point);
    }
    #endregion

    #region Station and Distance Calculations

    /// <summary>
    /// Gets the distance along an alignment at a specified station value.
    /// </summary>
    /// <param name="alignment">The alignment element</param>
    /// <param name="station">The station value</param>
    /// <returns>The distance from the start of the alignment</returns>
    internal static double GetDistanceAtStation(Element alignment, double station)
    {
        var json = AlignmentSchema.GetJSON(alignment);
        // The scaled alignment holds native resources, so it is disposed at the end of the call;
        // each call parses the JSON again, and nothing is cached between calls.
        using var scaledAlignment = RevitAlignmentData.GetScaledAlignment(json) ?? throw new Autodesk.Revit.Exceptions.InvalidOperationException("Internal error getting alignment.");
        return scaledAlignment.GetDistanceAtStation(station);
    }

    /// <summary>
    /// Gets the station value at a specified distance along an alignment.
    /// </summary>
    /// <param name="alignment">The alignment element</param>
    /// <param name="distance">The distance from the start of the alignment</param>
    /// <returns>The station value at the specified distance</returns>
    internal static double GetStationAtDistance(Element alignment, double distance)
    {
        string json = AlignmentSchema.GetJSON(alignment);
        using var scaledAlignment = RevitAlignmentData.GetScaledAlignment(json) ?? throw new Autodesk.Revit.Exceptions.InvalidOperationException("Internal error getting alignment.");
        return scaledAlignment.GetStationAtDistance(distance);
    }

    /// <summary>
    /// Gets the starting station of an alignment.
    /// </summary>
    /// <param name="alignmentElement">The alignment element</param>
    /// <returns>The starting station value</returns>
    internal static double GetAlignmentStartStation(Element alignmentElement)
    {
        // The start station is the station at distance zero, which need not be zero when the
        // alignment begins at a non-zero station.
        return GetStationAtDistance(alignmentElement, 0.0);
    }

    /// <summary>
    /// Gets the ending station of an alignment.
    /// </summary>
    /// <param name="alignmentElement">The alignment element</param>
    /// <returns>The ending station value</returns>
    internal static double GetAlignmentEndStation(Element alignmentElement)
    {
        var json = AlignmentSchema.GetJSON(alignmentElement);
        using var alignment = RevitAlignmentData.GetScaledAlignment(json) ?? throw new Autodesk.Revit.Exceptions.InvalidOperationException("Internal error getting alignment.");
        // The end station is read at the full scaled length, keeping length and station in the
        // same units as GetStationAtDistance expects.
        return alignment.GetStationAtDistance(alignment.Length);
    }

    /// <summary>
    /// Gets the total length of the alignment described by the JSON parameter.
    /// </summary>
    /// <param name="json">The JSON representation of the alignment</param>
    /// <returns>The total length of the alignment</returns>
    internal static double GetAlignmentLength(string json)
    {
        using var alignment = RevitAlignmentData.GetScaledAlignment(json) ?? throw new Autodesk.Revit.Exceptions.InvalidOperationException("Internal error getting alignment.");
        return alignment.Length;
    }

    /// <summary>
    /// Gets the starting point of the alignment described by the JSON parameter.
    /// </summary>
    /// <param name="json">The JSON representation of the alignment</param>
    /// <returns>The starting point of the alignment</returns>
    internal static XYZ GetAlignmentStart(string json)
    {
        using var alignment = RevitAlignmentData.GetScaledAlignment(json) ?? throw new Autodesk.Revit.Exceptions.InvalidOperationException("Internal error getting alignment.");
        var start = new Vec3d();
        // The start point is filled into the Vec3d that is passed in, and its values count only
        // when the status code reports success.
        var status = alignment.GetPointAtDistance(0, start);
        // Succeeded logs the failing status before this throws, so the journal records the cause.
        if (!Succeeded(status, "GetAlignmentStart")) throw new Autodesk.Revit.Exceptions.InvalidOperationException("Internal error getting alignment data.");
        return new XYZ(start.X, start.Y, start.Z);
    }
    #endregion

    #region Document Utility Methods

    /// <summary>
    /// Sets the project position to the specified position and unclips the survey point,
    /// if the active project location is still untransformed.
    /// </summary>
    /// <param name="document">The Revit document</param>
    /// <param name="position">The position to set</param>
    internal static void SetProjectPositionAndSurveyPoint(Document document, XYZ position)
    {
        var newProjectPosition = new XYZ(position.X, position.Y, position.Z);
        var totalTransform = document.ActiveProjectLocation.GetTotalTransform();

        // The position is set only while the project location is untransformed; a project that has
        // already been located keeps its existing position.
        if (totalTransform.IsIdentity)
        {
            // The trailing zero is the angle, so the new position carries no rotation relative to
            // the survey point.
            var projectPosition = document.Application.Create.NewProjectPosition(newProjectPosition.X, newProjectPosition.Y, newProjectPosition.Z, 0);
            if (projectPosition != null)
            {
                // Update the survey point
                var basePoint = BasePoint.GetSurveyPoint(document);
                // Unclipping the survey point lets it move together with the new project position.
                basePoint.Clipped = false;
                document.ActiveProjectLocation.SetProjectPosition(XYZ.Zero, projectPosition);
            }
        }
    }
    #endregion

    #region Alignment Station Label Utilities

    /// <summary>
    /// Determines if the specified document is supported for alignment operations.
    /// </summary>
    /// <param name="document">The Revit document to check</param>
    /// <returns>True if the document is supported, false otherwise</returns>
    internal static bool IsSupportedDocument(Document document)
    {
        // A null document yields false instead of throwing, because the null-conditional result is
        // compared with false rather than negated.
        return document?.IsFamilyDocument == false;
    }

    /// <summary>
    /// Gets the host ID of an alignment station label.
    /// </summary>
    /// <param name="label">The spot dimension label</param>
    /// <returns>The element ID of the host, or InvalidElementId if no host is found</returns>
    internal static ElementId GetAlignmentStationLabelHostId(SpotDimension label)
    {
        if (label == null)
        {
            return ElementId.InvalidElementId;
        }

        var labelReferences = label.References;
        // Zero references and several references are both treated as having no host, so only a
        // label tied to exactly one element reports that element.
        if (labelReferences.Size != 1)
        {
            // There must be only a single reference
            return ElementId.InvalidElementId;
        }

        var reference = labelReferences[0];
        return reference.ElementId;
    }

    /// <summary>
    /// Creates a filtered element collector for alignment-related elements.
    /// </summary>
    /// <param name="document">The Revit document</param>
    /// <param name="viewId">Optional view ID to filter by</param>
    /// <returns>A filtered element collector for alignment elements</returns>
    internal static FilteredElementCollector AlignmentFilter(Document document, ElementId viewId = null)
    {
        // With no view ID the collector searches the whole document; with a view ID it keeps only
        // elements visible in that view.
        FilteredElementCollector collector = viewId == null
            ? new FilteredElementCollector(document)
            : new FilteredElementCollector(document, viewId);

        return collector.OfClass(typeof(DirectShape))
            .WherePasses(new ElementCategoryFilter(AlignmentCategory));
    }

    /// <summary>
    /// Checks if the specified status code indicates success and logs any warnings or errors.
    /// </summary>
    /// <param name="sc">The status code to check</param>
    /// <param name="tag">A tag to identify the calling method</param>
    /// <returns>True if the operation succeeded, false otherwise</returns>
    internal static bool Succeeded(StatusCode sc, string tag)
    {
        bool answer = Alignment3d.succeeded(sc);

        // Report problems
        if (!answer || Alignment3d.warning(sc))
        {
            AlignmentsDBApplication.JournalComment(
                $"CivilAlignments plugin: {(answer ? "warning" : "error")} in {tag}, status code {sc}");
        }

        return answer;
    }
    #endregion
}
