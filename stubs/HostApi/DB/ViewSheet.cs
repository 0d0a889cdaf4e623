// Stand-in for the host's API: a drawing sheet; its title block is the element that the parameter SheetTitleBlockId names.
namespace Autodesk.Revit.DB
{
    public class ViewSheet : View
    {
        public ViewSheet(Document document) : base(document)
        {
            ViewType = ViewType.DrawingSheet;
        }

        public ElementId SheetTitleBlockId => LookupParameter(nameof(SheetTitleBlockId))?.AsElementId() ?? ElementId.InvalidElementId;

        public string SheetNumber
        {
            get => LookupParameter(nameof(SheetNumber))?.AsString() ?? string.Empty;
            set => ParameterValues[nameof(SheetNumber)] = value;
        }
    }
}
