using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.CloudWorksharing.UI.ExportViewSelector
{
    /// <summary>
    /// Look-ups of the document's view/sheet sets for the export view selector.
    /// </summary>
    internal static class ExportViewUtility
    {
        /// <summary>
        /// The document's saved view/sheet sets, by name.
        /// </summary>
        public static List<ViewSheetSet> GetViewSheetSetList(Document document)
        {
            return new FilteredElementCollector(document).OfClass(typeof(ViewSheetSet)).Cast<ViewSheetSet>()
                .OrderBy(set => set.Name, StringComparer.CurrentCultureIgnoreCase).ToList();
        }
    }
}
