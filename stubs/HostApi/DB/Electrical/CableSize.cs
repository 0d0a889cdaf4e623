// Stand-in for the host's API: a cable size of the document's electrical settings (a named element): how many hot,
// neutral, ground and other conductors it holds and their conductor sizes, and its comments, kept in its parameters.
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Electrical
{
    /// <summary>
    /// Keeps each property as an entry in the element's ParameterValues, keyed by the property's
    /// name. When an entry is unset, the counts read as 0, the conductor sizes as an invalid id and
    /// the comments as an empty string. The setters, Create and Duplicate throw outside a
    /// transaction.
    /// </summary>
    public class CableSize : Element
    {
        public CableSize(Document document) : base(document) { }

        public string Comments
        {
            get => ParameterValues.TryGetValue(nameof(Comments), out var value) ? value as string ?? string.Empty : string.Empty;
            set => ElectricalSettingElements.Set(this, nameof(Comments), value);
        }

        public int NumberOfHotConductors { get => ElectricalSettingElements.Int(this, nameof(NumberOfHotConductors)); set => ElectricalSettingElements.Set(this, nameof(NumberOfHotConductors), value); }
        public int NumberOfNeutralConductors { get => ElectricalSettingElements.Int(this, nameof(NumberOfNeutralConductors)); set => ElectricalSettingElements.Set(this, nameof(NumberOfNeutralConductors), value); }
        public int NumberOfGroundConductors { get => ElectricalSettingElements.Int(this, nameof(NumberOfGroundConductors)); set => ElectricalSettingElements.Set(this, nameof(NumberOfGroundConductors), value); }
        public int NumberOfOtherConductors { get => ElectricalSettingElements.Int(this, nameof(NumberOfOtherConductors)); set => ElectricalSettingElements.Set(this, nameof(NumberOfOtherConductors), value); }
        public ElementId HotConductorSize { get => ElectricalSettingElements.Id(this, nameof(HotConductorSize)); set => ElectricalSettingElements.Set(this, nameof(HotConductorSize), value); }
        public ElementId NeutralConductorSize { get => ElectricalSettingElements.Id(this, nameof(NeutralConductorSize)); set => ElectricalSettingElements.Set(this, nameof(NeutralConductorSize), value); }
        public ElementId GroundConductorSize { get => ElectricalSettingElements.Id(this, nameof(GroundConductorSize)); set => ElectricalSettingElements.Set(this, nameof(GroundConductorSize), value); }
        public ElementId OtherConductorSize { get => ElectricalSettingElements.Id(this, nameof(OtherConductorSize)); set => ElectricalSettingElements.Set(this, nameof(OtherConductorSize), value); }

        public CableSize Duplicate() => ElectricalSettingElements.Duplicate(this);

        public static CableSize Create(Document document) => ElectricalSettingElements.Create(document, new CableSize(document), "Cable Size");

        public static IList<CableSize> GetCableSizes(Document document) => ElectricalSettingElements.All<CableSize>(document);

        public static CableSize GetCableSize(Document document, ElementId id) => ElectricalSettingElements.Get<CableSize>(document, id);

        public static ElementId GetCableSizeIdByName(Document document, string name) => ElectricalSettingElements.IdByName<CableSize>(document, name);
    }
}
