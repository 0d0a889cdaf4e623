// Stand-in for the host's API: a view of the model.
namespace Autodesk.Revit.DB
{
    public class View : Element
    {
        public View(Document document) : base(document) { }

        public ViewType ViewType { get; set; } = ViewType.FloorPlan;
        public bool IsTemplate { get; set; }
        public string Title => Name;
        public BoundingBoxXYZ CropBox { get; set; } = new BoundingBoxXYZ();
    }
}
