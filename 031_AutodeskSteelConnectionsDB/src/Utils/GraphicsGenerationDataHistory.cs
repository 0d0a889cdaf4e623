using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace Autodesk.SteelConnectionsDB.Utils
{
    internal class GraphicsGenerationDataHistory
    {
        /// <summary>The steel object ids the graphics were generated from.</summary>
        public List<Guid> SourceIds { get; } = new List<Guid>();

        /// <summary>Moves the history onto the new ids of objects that were replaced.</summary>
        public void Adapt(IDictionary<Guid, Guid> oldToNew)
        {
            for (int i = 0; i < SourceIds.Count; i++)
                if (oldToNew.TryGetValue(SourceIds[i], out var newId))
                    SourceIds[i] = newId;
        }
    }
}
