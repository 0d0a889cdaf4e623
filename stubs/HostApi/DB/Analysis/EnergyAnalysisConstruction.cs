// Stand-in for the host's API: the construction of analytical surfaces and openings; its values and material layers are its parameters.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Analysis
{
    public class EnergyAnalysisConstruction : Element
    {
        public EnergyAnalysisConstruction(Document document) : base(document)
        {
        }

        public string ConstructionName => LookupParameter(nameof(ConstructionName))?.AsString() ?? Name;
        public string Description => LookupParameter(nameof(Description))?.AsString() ?? string.Empty;
        public double HeatTransferCoefficient => LookupParameter(nameof(HeatTransferCoefficient))?.AsDouble() ?? double.NaN;
        public double Absorptance => LookupParameter(nameof(Absorptance))?.AsDouble() ?? double.NaN;
        public bool IsSchematic => (LookupParameter(nameof(IsSchematic))?.AsInteger() ?? 0) != 0;

        /// <summary>The materials of the layers, outside in: the ids of the parameter, "1, 2".</summary>
        public IList<ElementId> GetMaterialIds() => (LookupParameter("Materials")?.AsString() ?? string.Empty)
            .Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries).Select(id => new ElementId(long.Parse(id.Trim()))).ToList();
    }
}
