using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System.Collections.Generic;

namespace ReinforcementUtilities
{
    /// <summary>
    /// Service registered at startup; it forwards the rebar split request to SplitRebarUtils.
    /// </summary>
    class RebarInterfaceImpl : IRebarInterface
    {
        /// <summary>
        /// Split the rebarToSplit into individual reinforcement bars based on the indices
        /// </summary>
        /// <param name="document">The document containing the rebarToSplit</param>
        /// <param name="rebarToSpliT">The rebar element to split on</param>
        /// <param name="barIndices">The indices of individual bars to split</param>
        /// <param name="constrainSplitSets">Whether to split all constraint rebar sets</param>
        /// <param name="splitAllSetsInSpliceChain">Whether to split all rebar sets in the same splice chain </param>
        /// <returns>Ids of the split rebar sets that are affected by the split</returns>
        public IList<ElementId> SplitRebar(Document document, ElementId rebarToSpliT, ISet<int> barIndices, bool constrainSplitSets, bool splitAllSetsInSpliceChain)
        {
            return SplitRebarUtils.SplitRebar(document, rebarToSpliT, barIndices, constrainSplitSets, splitAllSetsInSpliceChain);
        }
    }
}
