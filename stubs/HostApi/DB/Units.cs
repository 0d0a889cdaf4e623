// Stand-in for the host's API: a document's units, the format options of each spec and the digit grouping symbol.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class Units
    {
        private readonly Dictionary<ForgeTypeId, FormatOptions> m_formatOptions = new Dictionary<ForgeTypeId, FormatOptions>();

        public Units(UnitSystem unitSystem)
        {
            m_formatOptions[SpecTypeId.Length] = new FormatOptions(unitSystem == UnitSystem.Metric ? UnitTypeId.Millimeters : UnitTypeId.Feet);
            m_formatOptions[SpecTypeId.ReinforcementLength] = new FormatOptions(m_formatOptions[SpecTypeId.Length]);
            m_formatOptions[SpecTypeId.BarDiameter] = new FormatOptions(m_formatOptions[SpecTypeId.Length]);
            m_formatOptions[SpecTypeId.Stationing] = new FormatOptions(unitSystem == UnitSystem.Metric ? UnitTypeId.Meters : UnitTypeId.Feet);
            m_formatOptions[SpecTypeId.Force] = new FormatOptions(UnitTypeId.Kilonewtons);
            m_formatOptions[SpecTypeId.Moment] = new FormatOptions(UnitTypeId.KilonewtonMeters);
            m_formatOptions[SpecTypeId.WireDiameter] = new FormatOptions(unitSystem == UnitSystem.Metric ? UnitTypeId.Millimeters : UnitTypeId.Inches);
        }

        public DigitGroupingSymbol DigitGroupingSymbol { get; set; } = DigitGroupingSymbol.Comma;

        /// <summary>A copy of the spec's format options: changing it leaves the units as they are.</summary>
        public FormatOptions GetFormatOptions(ForgeTypeId specTypeId) =>
            new FormatOptions(m_formatOptions.TryGetValue(specTypeId, out var options) ? options : new FormatOptions(UnitTypeId.General));

        public void SetFormatOptions(ForgeTypeId specTypeId, FormatOptions options) => m_formatOptions[specTypeId] = new FormatOptions(options);
    }
}
