// Stand-in for the host's API: a cable type of the document's electrical settings (a named element type): its conductor
// material, insulation material, temperature rating, core type, the cable sizes it may use ("UsableCableSizes", ids) and
// its comments, kept in its parameters.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Electrical
{
    /// <summary>
    /// Keeps each property as an entry in ParameterValues, keyed by its name. The usable cable
    /// sizes are one space-separated string of id texts, and a core type that is unset or
    /// unreadable reads as SingleCore. The setters, SetCableSizeUsable, Create and Duplicate throw
    /// outside a transaction.
    /// </summary>
    public class CableType : ElementType
    {
        private const string UsableCableSizes = nameof(UsableCableSizes);

        public CableType(Document document) : base(document) { }

        public ElementId ConductorMaterial { get => ElectricalSettingElements.Id(this, nameof(ConductorMaterial)); set => ElectricalSettingElements.Set(this, nameof(ConductorMaterial), value); }
        public ElementId InsulationMaterial { get => ElectricalSettingElements.Id(this, nameof(InsulationMaterial)); set => ElectricalSettingElements.Set(this, nameof(InsulationMaterial), value); }
        public ElementId TemperatureRating { get => ElectricalSettingElements.Id(this, nameof(TemperatureRating)); set => ElectricalSettingElements.Set(this, nameof(TemperatureRating), value); }

        public CoreType CoreType
        {
            get => ParameterValues.TryGetValue(nameof(CoreType), out var value) && System.Enum.TryParse(value as string, out CoreType type) ? type : CoreType.SingleCore;
            set => ElectricalSettingElements.Set(this, nameof(CoreType), value.ToString());
        }

        private IEnumerable<string> Usable => ((ParameterValues.TryGetValue(UsableCableSizes, out var value) ? value as string : null) ?? string.Empty)
            .Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);

        public bool IsCableSizeUsable(ElementId cableSizeId) => Usable.Contains(cableSizeId.ToString());

        public void SetCableSizeUsable(ElementId cableSizeId, bool usable) => ElectricalSettingElements.Set(this, UsableCableSizes,
            string.Join(" ", Usable.Where(id => id != cableSizeId.ToString()).Concat(usable ? new[] { cableSizeId.ToString() } : new string[0])));

        public CableType Duplicate() => ElectricalSettingElements.Duplicate(this);

        /// <summary>A new cable type, with empty comments.</summary>
        public static CableType Create(Document document)
        {
            var type = ElectricalSettingElements.Create(document, new CableType(document), "Cable Type");
            type.ParameterValues[BuiltInParameter.ALL_MODEL_TYPE_COMMENTS.ToString()] = string.Empty;
            return type;
        }

        public static IList<ElementId> GetCableTypeIds(Document document) => ElectricalSettingElements.All<CableType>(document).Select(t => t.Id).ToList();

        public static ElementId GetCableTypeId(Document document, string name) => ElectricalSettingElements.IdByName<CableType>(document, name);
    }
}
