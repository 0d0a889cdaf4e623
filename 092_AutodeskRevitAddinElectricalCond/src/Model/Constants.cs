/*
 * Holds shared constants: unit conversion factors, fixed table and command identifiers, the row-id
 * separator and the characters that names may not contain. UnitUtil turns those factors into inch
 * and millimetre conversions.
 */
namespace Autodesk.Revit.Addin.ElectricalConductorCableUI.Model
{
    internal class Constants
    {
        /// <summary>
        /// Multiplies a kcmil size to get square millimetres, for example 250 kcmil × 0.5067 =
        /// 126.675 mm².
        /// </summary>
        public const double KCMIL_TO_SQUARE_MM_FACTOR = 0.5067;
        public const double INCH_TO_MILLIMETER_FACTOR = 25.4;
        /// <summary>
        /// Equals 1 / 25.4, so converting to millimetres and then back returns the input, up to
        /// floating-point rounding.
        /// </summary>
        public const double MILLIMETER_TO_INCH_FACTOR = 0.03937007874015748;

        public const string ConductorPropertyTableId = "E9924114-2E7E-4FC1-9E66-6940BAC85835";
        public const string CableSizeTableId = "E81D69E5-48CA-43C1-B18F-394278FFD1C4";
        public const string ConductorSizeTableId = "9864B9BD-A0FB-4D1F-8F5A-57037E0E0BA9";
        public const string CableTypeTableId = "D350C94E-6C29-45F7-9BA0-AF34524EAA49";
        public const string CableTypeSidePanelTableId = "B51013EF-C998-4986-898F-FA22ACDDC0AE";

        public const string NameColumnId = "name";

        public const string DuplicateCommandId = "0003843D-FAB2-43BC-8080-CAD7748401E9";
        public const string AddCommandId = "D209751B-F092-4087-93D7-CA0A88B1BA74";
        public const string AddMetricCommandId = "218B3F3B-DDAA-4286-9D34-71528F7D1A02";
        public const string AddImperialCommandId = "04F2DEC4-2DEE-44B1-BD70-FB1E87DA2B0C";
        public const string DeleteCommandId = "6578B791-BABC-4713-AD7C-14AFD58BDCFC";

        /// <summary>
        /// Utils.getRawRowId keeps only the text after the last occurrence of this separator.
        /// </summary>
        public const string SeparatorStr = "|";
        /// <summary>
        /// The separator "|" is also in this list, so any name that passes Utils.isStringInValid
        /// cannot add an extra separator to a row id.
        /// </summary>
        public const string ProhibitedChars = "\\:{}[]|;<>?`~" + "\r" + "\n" + "\f" + "\t" + "\v";
    }

    internal class UnitUtil
    {
        /// <summary>
        /// For example, 2 inches becomes 2 × 25.4 = 50.8 mm.
        /// </summary>
        public static double InchToMillimeter(double inch)
        {
            return inch * Constants.INCH_TO_MILLIMETER_FACTOR;
        }

        public static double MillimeterToInch(double mm)
        {
            return mm * Constants.MILLIMETER_TO_INCH_FACTOR;
        }
    }
}
