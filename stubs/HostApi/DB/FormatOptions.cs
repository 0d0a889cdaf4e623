// Stand-in for the host's API: how values of one spec are shown: unit, accuracy, trailing zeros and digit grouping.
namespace Autodesk.Revit.DB
{
    public class FormatOptions
    {
        private readonly ForgeTypeId m_unitTypeId;

        public FormatOptions(ForgeTypeId unitTypeId)
        {
            m_unitTypeId = unitTypeId;
        }

        public FormatOptions(FormatOptions other)
        {
            m_unitTypeId = other.m_unitTypeId;
            Accuracy = other.Accuracy;
            SuppressTrailingZeros = other.SuppressTrailingZeros;
            UseDigitGrouping = other.UseDigitGrouping;
        }

        public double Accuracy { get; set; } = 0.01;
        public bool SuppressTrailingZeros { get; set; }
        public bool UseDigitGrouping { get; set; }

        public ForgeTypeId GetUnitTypeId() => m_unitTypeId;

        /// <summary>The symbol shown after values (an empty id for a unit without one).</summary>
        public ForgeTypeId GetSymbolTypeId() =>
            new ForgeTypeId(UnitTypeId.Table.TryGetValue(m_unitTypeId, out var unit) && unit.Symbol.Length > 0 ? "symbol:" + unit.Symbol : string.Empty);

        /// <summary>Every unit of the stand-in is shown as a decimal, so trailing zeros can always go.</summary>
        public bool CanSuppressTrailingZeros() => UnitTypeId.Table.ContainsKey(m_unitTypeId);
    }
}
