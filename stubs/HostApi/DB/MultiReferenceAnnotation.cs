// Stand-in for the host's API: a tag with a dimension over several elements; the elements are kept as the parameter "ElementsToDimension".
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class MultiReferenceAnnotation : Element
    {
        public MultiReferenceAnnotation(Document document) : base(document) { }

        public MultiReferenceAnnotationOptions GetMultiReferenceAnnotationOptions()
        {
            var options = new MultiReferenceAnnotationOptions();
            var ids = ParameterValues.TryGetValue("ElementsToDimension", out var value) ? (value?.ToString() ?? string.Empty) : string.Empty;
            options.SetElementsToDimension(ids.Split(',').Where(id => id.Length > 0).Select(id => new ElementId(long.Parse(id))).ToList());
            return options;
        }

        public void SetMultiReferenceAnnotationOptions(MultiReferenceAnnotationOptions options) =>
            ParameterValues["ElementsToDimension"] = string.Join(",", options.GetElementsToDimension().Select(id => id.Value));
    }
}
