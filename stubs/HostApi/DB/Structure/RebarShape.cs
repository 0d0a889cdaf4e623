// Stand-in for the host's API: a rebar shape. Which of its parameters its hook, crank and spiral formulas define is kept in the model as
// parameters holding lists of parameter ids ("ParamsDefinedByHookFormulasAtEnd0": "5,7", ...).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Structure
{
    public class RebarShape : Element
    {
        public RebarShape(Document document) : base(document) { }

        public bool HasOnlyPerpendicularSegments => ParameterValues.TryGetValue(nameof(HasOnlyPerpendicularSegments), out var value) && System.Convert.ToInt32(value) != 0;

        /// <summary>
        /// This stub always hands back a new, empty segment definition, whatever the shape, unlike
        /// Revit, which returns this shape's own definition, by segments or by arc.
        /// </summary>
        public RebarShapeDefinition GetRebarShapeDefinition() => new RebarShapeDefinitionBySegments();

        public IList<ElementId> GetParamsDefinedByHookFormulasAtEnd(int end) => Ids("ParamsDefinedByHookFormulasAtEnd" + end);
        public IList<ElementId> GetParamsDefinedByCrankLengthFormulas(int end) => Ids("ParamsDefinedByCrankLengthFormulas" + end);
        public IList<ElementId> GetParamsDefinedByCrankAngledLengthFormulas(int end) => Ids("ParamsDefinedByCrankAngledLengthFormulas" + end);
        public IList<ElementId> GetParamsDefinedByCrankOffsetLengthFormulas(int end) => Ids("ParamsDefinedByCrankOffsetLengthFormulas" + end);
        public IList<ElementId> GetParamsDefinedByCrankStraightLengthFormulas(int end) => Ids("ParamsDefinedByCrankStraightLengthFormulas" + end);
        public ElementId GetParamDefinedBySpiralHeightFormula() => Ids("ParamDefinedBySpiralHeightFormula").FirstOrDefault() ?? ElementId.InvalidElementId;
        public ElementId GetParamDefinedBySpiralPitchFormula() => Ids("ParamDefinedBySpiralPitchFormula").FirstOrDefault() ?? ElementId.InvalidElementId;
        public ElementId GetParamDefinedBySpiralDiameterFormula() => Ids("ParamDefinedBySpiralDiameterFormula").FirstOrDefault() ?? ElementId.InvalidElementId;

        private IList<ElementId> Ids(string name) => (ParameterValues.TryGetValue(name, out var value) ? value?.ToString() ?? string.Empty : string.Empty)
            .Split(',').Where(part => part.Length > 0).Select(part => new ElementId(long.Parse(part))).ToList();
    }
}
