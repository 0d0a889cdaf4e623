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
        /// <summary>Towards the viewer: kept in the model as the parameter "ViewDirection" ("x,y,z"); a plan looks down.</summary>
        public XYZ ViewDirection => ParameterValues.TryGetValue(nameof(ViewDirection), out var value) && value is string text
            ? new XYZ(double.Parse(text.Split(',')[0], System.Globalization.CultureInfo.InvariantCulture), double.Parse(text.Split(',')[1], System.Globalization.CultureInfo.InvariantCulture),
                double.Parse(text.Split(',')[2], System.Globalization.CultureInfo.InvariantCulture))
            : XYZ.BasisZ;
        public bool CanBePrinted => !IsTemplate;
        /// <summary>The assembly a view of an assembly shows (its parameter AssociatedAssemblyInstanceId); invalid for other views.</summary>
        public ElementId AssociatedAssemblyInstanceId => LookupParameter(nameof(AssociatedAssemblyInstanceId))?.AsElementId() ?? ElementId.InvalidElementId;
        public bool IsAssemblyView => AssociatedAssemblyInstanceId != ElementId.InvalidElementId;
    }
}
