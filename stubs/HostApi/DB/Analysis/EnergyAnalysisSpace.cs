// Stand-in for the host's API: an analytical space of the energy analysis model; its values are its parameters.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Analysis
{
    public class EnergyAnalysisSpace : Element
    {
        public EnergyAnalysisSpace(Document document) : base(document)
        {
        }

        public string SpaceName => LookupParameter(nameof(SpaceName))?.AsString() ?? Name;
        public string ComposedName => LookupParameter(nameof(ComposedName))?.AsString() ?? Name;
        public string Description => LookupParameter(nameof(Description))?.AsString() ?? string.Empty;
        public double Area => LookupParameter(nameof(Area))?.AsDouble() ?? 0.0;
        public double Volume => LookupParameter(nameof(Volume))?.AsDouble() ?? 0.0;

        public IList<Polyloop> GetClosedShell() => Polyloop.Parse(LookupParameter("ClosedShell")?.AsString());

        public IList<Polyloop> GetBoundary() => Polyloop.Parse(LookupParameter("Boundary")?.AsString());

        public ElementId GetHVACLoadType() => LookupParameter("HVACLoadType")?.AsElementId() ?? ElementId.InvalidElementId;

        /// <summary>The zone equipment serving the space: the ids of its parameter, "1, 2".</summary>
        public ICollection<ElementId> GetConnectedZoneEquipment() => (LookupParameter("ZoneEquipment")?.AsString() ?? string.Empty)
            .Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries).Select(id => new ElementId(long.Parse(id.Trim()))).ToList();
    }
}
