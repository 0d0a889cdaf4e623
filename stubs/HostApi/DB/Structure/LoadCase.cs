// Stand-in for the host's API: a load case, numbered in the order cases are made, with its nature.
// Its number, nature and category live in its parameters, so they survive the model file.
using System.Linq;

namespace Autodesk.Revit.DB.Structure
{
    public class LoadCase : Element
    {
        public LoadCase(Document document) : base(document) { }

        public override string Name
        {
            get => ParameterStore.TryGetValue("Name", out var name) ? (string)name : string.Empty;
            set { UniqueNames.CheckRename(this, value); ParameterStore["Name"] = value; }
        }

        public int Number => ParameterStore.TryGetValue("Number", out var number) ? System.Convert.ToInt32(number) : 0;

        public ElementId NatureId
        {
            get => ParameterStore.TryGetValue("NatureId", out var id) ? (ElementId)id : ElementId.InvalidElementId;
            set
            {
                if (!(Document?.GetElement(value) is LoadNature))
                {
                    throw new Autodesk.Revit.Exceptions.ArgumentException("The id is not a load nature.");
                }
                ParameterStore["NatureId"] = value;
            }
        }

        public static LoadCase Create(Document document, string name, ElementId natureId, LoadCaseCategory loadCaseCategory)
        {
            var loadCase = new LoadCase(document);
            loadCase.NatureId = natureId;
            loadCase.ParameterStore["Category"] = loadCaseCategory.ToString();
            loadCase.ParameterStore["Number"] = document.AllElements.OfType<LoadCase>().Select(other => other.Number).DefaultIfEmpty(0).Max() + 1;
            return UniqueNames.Add(document, loadCase, name);
        }
    }
}
