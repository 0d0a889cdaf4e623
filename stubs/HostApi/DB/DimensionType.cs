// Stand-in for the host's API: a dimension type; its style type is kept in the model as the parameter "StyleType".
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class DimensionType : ElementType
    {
        public DimensionType(Document document) : base(document) { }

        public DimensionStyleType StyleType
        {
            get => ParameterValues.TryGetValue(nameof(StyleType), out var value) && value is string name
                ? (DimensionStyleType)Enum.Parse(typeof(DimensionStyleType), name) : DimensionStyleType.Linear;
            set => ParameterValues[nameof(StyleType)] = value.ToString();
        }

        /// <summary>The types that this one can be changed to: every dimension type of the same style, this one included.</summary>
        public ICollection<ElementId> GetSimilarTypes() =>
            Document.AllElements.OfType<DimensionType>().Where(t => t.StyleType == StyleType).Select(t => t.Id).ToList();
    }
}
