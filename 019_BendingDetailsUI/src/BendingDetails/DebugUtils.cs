using System.Globalization;
using Autodesk.Revit.DB;
using ReinforcementUtilities;

namespace BendingDetails
{
    /// <summary>
    /// Defaults of bending details that the settings dialog falls back on.
    /// </summary>
    public static class DebugUtils
    {
        /// <summary>
        /// The default offset of arc dimensions, as text in millimetres, so it parses in any document's units.
        /// </summary>
        public static string GetDefaultArcDimRadius()
        {
            double millimetres = UnitUtils.ConvertFromInternalUnits(BendingDetailPropertiesWrapper.GetArcLengthDefaultDimOffset(), UnitTypeId.Millimeters);
            return millimetres.ToString(CultureInfo.InvariantCulture) + " mm";
        }
    }
}
