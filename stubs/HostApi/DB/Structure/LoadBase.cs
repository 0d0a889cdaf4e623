// Stand-in for the host's API: a load placed in the model; it belongs to one load case.
namespace Autodesk.Revit.DB.Structure
{
    public class LoadBase : Element
    {
        public LoadBase(Document document) : base(document) { }

        public ElementId LoadCaseId
        {
            get => ParameterStore.TryGetValue("LoadCaseId", out var id) ? (ElementId)id : ElementId.InvalidElementId;
            set => ParameterStore["LoadCaseId"] = value;
        }
    }
}
