namespace Autodesk.Revit.DB.Infrastructure;

/// <summary>
/// Describes the different types of curves in a horizontal alignment.
/// </summary>
public enum HorizontalCurveType
{
    /// <summary>
    /// An error has occurred.
    /// </summary>
    Unknown,
    /// <summary>
    /// The curve is a straight line.
    /// </summary>
    Line,
    /// <summary>
    /// The curve is an arc.
    /// </summary>
    Arc,
    /// <summary>
    /// The curve is a spiral.
    /// </summary>
    Spiral
}
