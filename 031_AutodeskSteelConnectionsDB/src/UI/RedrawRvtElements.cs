using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.SteelConnectionsDB.UI
{
    /// <summary>The host elements whose graphics are to be redrawn after a steel change, asked of the host together.</summary>
    internal class RedrawRvtElements
    {
        public RedrawRvtElements(Document doc)
        {
            Doc = doc;
        }

        internal Document Doc { get; }

        public ISet<ElementId> AffectedRvtElementIds { get; } = new HashSet<ElementId>();

        /// <summary>Asks the host to redraw the elements, now whether or not the redraw was to wait.</summary>
        public void Execute(bool bDelayed)
        {
            if (AffectedRvtElementIds.Count > 0)
                Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().RequestGraphicalUpdateForSteelElements(Doc, new HashSet<ElementId>(AffectedRvtElementIds), new HashSet<ElementId>());
        }
    }
}
