using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.SteelConnectionsDB.Warnings
{
    /// <summary>The warnings a change of one steel model adds to elements, and the elements whose warnings it removes.</summary>
    internal class WarningsChanges
    {
        internal List<KeyValuePair<ElementId, FailureDefinitionId>> AddedWarnings { get; } = new List<KeyValuePair<ElementId, FailureDefinitionId>>();
        internal HashSet<ElementId> ElementsWithRemovedWarnings { get; } = new HashSet<ElementId>();

        public void AddWarning(ElementId id, FailureDefinitionId failId)
        {
            AddedWarnings.Add(new KeyValuePair<ElementId, FailureDefinitionId>(id, failId));
        }

        public void RemoveWarnings(Document doc, ElementId id)
        {
            AddedWarnings.RemoveAll(w => w.Key == id);
            ElementsWithRemovedWarnings.Add(id);
            RvtExtWarnings.ClearWarnings(doc, id);
        }
    }
}
