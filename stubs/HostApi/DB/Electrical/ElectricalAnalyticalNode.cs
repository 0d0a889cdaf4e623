// Stand-in for the host's API: a node of the electrical analytical model (a source, a distribution node such as a panel, or a load).
// Its analytical data lives in its parameters, so it survives saving: "UpstreamNode" (the node it is fed from), "NumberOfPhases"
// of a distribution node (default 3), "NumberOfPoles" of a downstream node (default 1), its "ConnectedPhases" and "InvalidState".
namespace Autodesk.Revit.DB.Electrical
{
    public class ElectricalAnalyticalNode : Element
    {
        public ElectricalAnalyticalNode(Document document) : base(document) { }

        /// <summary>The node's analytical data: power-distributable data when the node distributes power (it has a number of phases).</summary>
        public AnalyticalDistributionNodePropertyData GetAnalyticalPropertyData() =>
            ParameterValues.ContainsKey(AnalyticalPowerDistributableNodeData.NumberOfPhases)
                ? new AnalyticalPowerDistributableNodeData(this)
                : new AnalyticalDistributionNodePropertyData(this);
    }
}
