using System.Collections.Generic;
using System.Linq;
using Autodesk.ProcessPower.P360.Data;
using PnIDModeler.Models;

namespace PnIDModeler
{
    /// <summary>
    /// What a diagram class is modeled as, read from its table's chain of base tables in the
    /// current document's project.
    /// </summary>
    public static class PnIDUtils
    {
        /// <summary>
        /// The first of Reducers, PipeLines, Equipment and InlineAssets found in the class's base
        /// chain decides its type; path is the chain from the root down to the class, e.g.
        /// "EngineeringItems/InlineAssets/HandValves/GateValve". Unknown, with an empty path, for a
        /// class the project doesn't have.
        /// </summary>
        public static PartRowType getTypeFromTableId(string tableId, out string path)
        {
            path = string.Empty;
            PnIdModelerContext context = PnIdModelerContext.getPnIdModelerContext();
            if (context == null || string.IsNullOrEmpty(tableId))
                return PartRowType.Unknown;

            List<Table> chain = context.GetTablesToBase(tableId);
            if (chain.Count == 0)
                return PartRowType.Unknown;
            path = string.Join("/", chain.Select(t => t.Id).Reverse());

            if (chain.Any(t => t.Id == "Reducers"))
                return PartRowType.Reducer;
            if (chain.Any(t => t.Id == "PipeLines"))
                return PartRowType.PipeLines;
            if (chain.Any(t => t.Id == "Equipment"))
                return PartRowType.MechanicalEquipment;
            if (chain.Any(t => t.Id == "InlineAssets"))
                return PartRowType.InlineAssets;
            return PartRowType.Unknown;
        }
    }
}
