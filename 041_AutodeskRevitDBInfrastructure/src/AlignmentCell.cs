/*
 * Gives an alignment element its four own parameters and sets them one at a time. AttachCell adds
 * the entries to the element's parameter store, keyed by the built-in parameter names, with empty
 * strings for name and description and 0.0 for both displayed stations. The setters write the same
 * parameters through get_Parameter by their built-in id.
 */
namespace Autodesk.Revit.DB.Infrastructure
{
    /// <summary>
    ///   The alignment's own parameters on its element: name, description and the displayed station range.
    /// </summary>
    internal static class AlignmentCell
    {
        /// <summary>Gives the element the alignment parameters, empty.</summary>
        internal static void AttachCell(Element element)
        {
            element.ParameterStore[BuiltInParameter.INFRASTRUCTURE_ALIGNMENT_NAME.ToString()] = string.Empty;
            element.ParameterStore[BuiltInParameter.INFRASTRUCTURE_ALIGNMENT_DESCRIPTION.ToString()] = string.Empty;
            element.ParameterStore[BuiltInParameter.INFRASTRUCTURE_ALIGNMENT_DISPLAYED_START_STATION.ToString()] = 0.0;
            element.ParameterStore[BuiltInParameter.INFRASTRUCTURE_ALIGNMENT_DISPLAYED_END_STATION.ToString()] = 0.0;
        }

        /// <summary>
        /// A null name or description is stored as an empty string, the same value AttachCell
        /// starts with.
        /// </summary>
        internal static void SetName(Element element, string name) =>
            element.get_Parameter(BuiltInParameter.INFRASTRUCTURE_ALIGNMENT_NAME).Set(name ?? string.Empty);

        internal static void SetDescription(Element element, string description) =>
            element.get_Parameter(BuiltInParameter.INFRASTRUCTURE_ALIGNMENT_DESCRIPTION).Set(description ?? string.Empty);

        internal static void SetDisplayedStartStation(Element element, double station) =>
            element.get_Parameter(BuiltInParameter.INFRASTRUCTURE_ALIGNMENT_DISPLAYED_START_STATION).Set(station);

        internal static void SetDisplayedEndStation(Element element, double station) =>
            element.get_Parameter(BuiltInParameter.INFRASTRUCTURE_ALIGNMENT_DISPLAYED_END_STATION).Set(station);
    }
}
