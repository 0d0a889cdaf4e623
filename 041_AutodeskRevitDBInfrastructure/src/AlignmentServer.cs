using Gardenia.AlignmentCLR;

namespace Autodesk.Revit.DB.Infrastructure
{
    /// <summary>The outcome of an alignment query.</summary>
    internal enum AlignmentServiceStatus
    {
        Success,
        OutOfRange,
        Failure
    }

    /// <summary>
    ///   Queries of an engine alignment in the document's coordinates: the alignment is in survey coordinates,
    ///   points in and out are in the project's.
    /// </summary>
    internal static class AlignmentServer
    {
        /// <summary>The point at a station and its distance along the alignment.</summary>
        internal static AlignmentServiceStatus ValuesByStation(Alignment3d alignment, Document document, double station, out XYZ point, out double distance)
        {
            point = null;
            distance = alignment.GetDistanceAtStation(station);
            if (distance < 0 && !MathComparisonUtils.IsAlmostZero(distance) || MathComparisonUtils.IsGreaterThan(distance, alignment.Length))
                return AlignmentServiceStatus.OutOfRange;

            var onAlignment = new Vec3d();
            if (!Utilities.Succeeded(alignment.GetPointAtDistance(distance, onAlignment), "ValuesByStation"))
                return AlignmentServiceStatus.Failure;

            point = Utilities.PointTransformedIntoRevitCoordinates(document, onAlignment);
            return AlignmentServiceStatus.Success;
        }

        /// <summary>The distance, 3d point and station on the alignment closest in plan to a point.</summary>
        internal static AlignmentServiceStatus ValuesByPoint(Alignment3d alignment, Document document, XYZ point, out double distance, out XYZ nearestPoint, out double station)
        {
            nearestPoint = null;
            var survey = Utilities.PointTransformedIntoIWXCoordinates(document, point);
            distance = alignment.GetDistanceAtPoint(survey.X, survey.Y);
            station = alignment.GetStationAtDistance(distance);

            var onAlignment = new Vec3d();
            if (!Utilities.Succeeded(alignment.GetPointAtDistance(distance, onAlignment), "ValuesByPoint"))
                return AlignmentServiceStatus.Failure;

            nearestPoint = Utilities.PointTransformedIntoRevitCoordinates(document, onAlignment);
            return AlignmentServiceStatus.Success;
        }
    }
}
