// Stand-in for the host's API: a parameter that a numbering schema reads (matching, partitioning, formatting) or writes (its output).
using System.Collections.Generic;
using System.Linq;
namespace Autodesk.Revit.DB
{
    public class NumberingParameter
    {
        public NumberingParameter(ElementId parameterId, NumberingParameterType numberingParameterType)
        {
            ParameterId = parameterId;
            NumberingParameterType = numberingParameterType;
        }

        public ElementId ParameterId { get; }
        public NumberingParameterType NumberingParameterType { get; }

        /// <summary>Whether the parameter can take the numbers of these categories: a parameter of the elements that every one of them offers.</summary>
        public bool CanBeNumberingOutputParameter(Document document, ISet<ElementId> categoryIds) =>
            NumberingParameterType == NumberingParameterType.Native && ParameterId != ElementId.InvalidElementId
            && categoryIds.All(category => NumberingSchema.GetAvailableParameters(category, document).Any(p => p.ParameterId == ParameterId));

        public override bool Equals(object obj) => obj is NumberingParameter other && other.ParameterId == ParameterId && other.NumberingParameterType == NumberingParameterType;
        public override int GetHashCode() => ParameterId.GetHashCode() * 31 + (int)NumberingParameterType;
        public override string ToString() => $"{ParameterId}:{NumberingParameterType}";

        /// <summary>Stand-in plumbing: reads the text that <see cref="ToString"/> writes.</summary>
        internal static NumberingParameter Parse(string text)
        {
            var parts = text.Split(':');
            return new NumberingParameter(new ElementId(long.Parse(parts[0])), (NumberingParameterType)System.Enum.Parse(typeof(NumberingParameterType), parts[1]));
        }
    }
}
