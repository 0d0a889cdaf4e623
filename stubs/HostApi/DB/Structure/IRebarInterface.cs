// Stand-in for the host's API: the rebar operations that the host asks of the add-in that registers this interface.
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Structure
{
    public interface IRebarInterface
    {
        IList<ElementId> SplitRebar(Document document, ElementId rebarToSplit, ISet<int> barIndices, bool constrainSplitSets, bool splitAllSetsInSpliceChain);
    }
}
