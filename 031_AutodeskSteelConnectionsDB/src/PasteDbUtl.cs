using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>
    /// Keeps the parents the host replaced for pasted elements (the pasted element, whether the
    /// replacement was accepted, and the unique ids it maps), while the paste replaces them.
    /// </summary>
    internal class PasteDbUtl
    {
        internal List<Tuple<ElementId, bool, IDictionary<Guid, Guid>>> Replacements { get; } = new List<Tuple<ElementId, bool, IDictionary<Guid, Guid>>>();

        public void OnReplaceDummyParents(Document targetDoc, ElementId elemId, bool accepted, IDictionary<Guid, Guid> guidMap) =>
            Replacements.Add(Tuple.Create(elemId, accepted, (IDictionary<Guid, Guid>)new Dictionary<Guid, Guid>(guidMap)));
    }
}
