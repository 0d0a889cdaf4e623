// Stand-in for the steel modelling library: writes a joint's efforts into its filer.
using System.Collections.Generic;
using Autodesk.AdvanceSteel.ConstructionTypes;

namespace Autodesk.AdvanceSteel.StructuralAnalysis
{
    public static class EffortExtensions
    {
        /// <summary>Writes the count, then one item per effort.</summary>
        public static void WriteEfforts(this List<Effort> efforts, ref Filer filer)
        {
            filer.WriteItem(efforts.Count, "EffortsCount");
            for (int i = 0; i < efforts.Count; i++)
                filer.WriteItem(efforts[i], "Effort" + i);
        }
    }
}
