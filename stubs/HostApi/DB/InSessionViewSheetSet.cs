// Stand-in for the host's API: the unsaved view/sheet set of the session, from which a named set is saved.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class InSessionViewSheetSet : IViewSheetSet
    {
        public string Name => "<In-session>";
        public ViewSet Views { get; set; } = new ViewSet();
        public IList<View> OrderedViewList => Views.Cast<View>().ToList();
        public bool IsAutomatic => false;
        public ElementId SheetOrganizationId => ElementId.InvalidElementId;
        public ElementId ViewOrganizationId => ElementId.InvalidElementId;
    }
}
