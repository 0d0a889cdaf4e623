// Stand-in for the host's API: a set of views and sheets to print or export, and the order they go in.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public interface IViewSheetSet
    {
        /// <summary>The set's views in print order: by the browser organizations when the set sorts itself, else as the user ordered them.</summary>
        IList<View> OrderedViewList { get; }
        bool IsAutomatic { get; }
        ElementId SheetOrganizationId { get; }
        ElementId ViewOrganizationId { get; }
    }
}
