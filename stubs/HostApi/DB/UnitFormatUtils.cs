// Stand-in for the host's API: formats values in internal units as text in a document's units, and parses text back.
using System;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static class UnitFormatUtils
    {
        /// <summary>
        /// The forEditing argument is ignored in this stub; the host uses it to choose between text
        /// for editing and text for display.
        /// </summary>
        public static string Format(Units units, ForgeTypeId specTypeId, double value, bool forEditing, FormatValueOptions formatValueOptions)
        {
            var options = formatValueOptions?.GetFormatOptions() ?? units.GetFormatOptions(specTypeId);
            var unit = UnitTypeId.Table[options.GetUnitTypeId()];
            var decimals = Math.Max(0, (int)Math.Round(-Math.Log10(options.Accuracy)));
            var pattern = (options.UseDigitGrouping ? "#,0" : "0") + (decimals > 0 ? "." + new string(options.SuppressTrailingZeros ? '#' : '0', decimals) : string.Empty);
            var text = Math.Round(value * unit.PerInternalUnit, decimals).ToString(pattern, CultureInfo.InvariantCulture);
            switch (units.DigitGroupingSymbol)
            {
                case DigitGroupingSymbol.Period:
                    // A period groups the digits, so a comma marks the decimals.
                    text = text.Replace(',', '\u0001').Replace('.', ',').Replace('\u0001', '.');
                    break;
                case DigitGroupingSymbol.Space:
                    text = text.Replace(',', ' ');
                    break;
                case DigitGroupingSymbol.Apostrophe:
                    text = text.Replace(',', '\'');
                    break;
            }
            return formatValueOptions != null && formatValueOptions.AppendUnitSymbol && unit.Symbol.Length > 0 ? text + " " + unit.Symbol : text;
        }

        public static string Format(Units units, ForgeTypeId specTypeId, double value, bool forEditing) => Format(units, specTypeId, value, forEditing, null);

        public static bool TryParse(Units units, ForgeTypeId specTypeId, string stringToParse, out double value) =>
            TryParse(units, specTypeId, stringToParse, null, out value, out _);

        public static bool TryParse(Units units, ForgeTypeId specTypeId, string stringToParse, out double value, out string message) =>
            TryParse(units, specTypeId, stringToParse, null, out value, out message);

        /// <summary>Reads a number, with or without a unit symbol; without one it is in the spec's unit.</summary>
        public static bool TryParse(Units units, ForgeTypeId specTypeId, string stringToParse, ValueParsingOptions valueParsingOptions, out double value, out string message)
        {
            value = 0.0;
            message = null;
            var text = (stringToParse ?? string.Empty).Trim();
            var unit = UnitTypeId.Table.Where(pair => pair.Value.Symbol.Length > 0 && text.EndsWith(pair.Value.Symbol, StringComparison.Ordinal))
                .OrderByDescending(pair => pair.Value.Symbol.Length).Select(pair => pair.Value).FirstOrDefault();
            if (unit.Symbol != null)
            {
                text = text.Substring(0, text.Length - unit.Symbol.Length).TrimEnd();
            }
            else
            {
                unit = UnitTypeId.Table[units.GetFormatOptions(specTypeId).GetUnitTypeId()];
            }
            // Parsing here uses the invariant culture without thousands separators, so text that
            // Format wrote with digit grouping fails to parse; the host reads the document's own
            // grouping and decimal symbols.
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
            {
                message = $"\"{stringToParse}\" is not a valid value.";
                return false;
            }
            if (valueParsingOptions?.AllowedValues == AllowedValues.Positive && number <= 0)
            {
                message = $"\"{stringToParse}\" is not a positive value.";
                return false;
            }
            value = number / unit.PerInternalUnit;
            return true;
        }
    }
}
