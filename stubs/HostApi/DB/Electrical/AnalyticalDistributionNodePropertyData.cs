// Stand-in for the host's API: the analytical data of an electrical analytical node.
namespace Autodesk.Revit.DB.Electrical
{
    public class AnalyticalDistributionNodePropertyData
    {
        internal AnalyticalDistributionNodePropertyData(ElectricalAnalyticalNode node)
        {
            Node = node;
        }

        internal ElectricalAnalyticalNode Node { get; }

        /// <summary>True when the node's data is inconsistent (its "InvalidState" parameter is set).</summary>
        public bool IsInAnInvalidState => Node.LookupParameter("InvalidState")?.AsInteger() == 1;
    }
}
