// Stand-in for the host's API: the project base point or the survey point of a document; the survey point is made on first
// request and keeps its clipped state in its parameters.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class BasePoint : Element
    {
        public BasePoint(Document document) : base(document) { }

        public bool IsShared => ParameterStore.TryGetValue(nameof(IsShared), out var value) && value is bool shared && shared;

        public bool Clipped
        {
            get => ParameterStore.TryGetValue(nameof(Clipped), out var value) && value is bool clipped && clipped;
            set => ParameterStore[nameof(Clipped)] = value;
        }

        public static BasePoint GetSurveyPoint(Document document)
        {
            var point = document.AllElements.OfType<BasePoint>().FirstOrDefault(p => p.IsShared);
            if (point == null)
            {
                point = new BasePoint(document) { Name = "Survey Point" };
                point.ParameterStore[nameof(IsShared)] = true;
                document.AddElement(point);
            }
            return point;
        }
    }
}
