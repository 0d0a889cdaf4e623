// Stand-in for the host's API: the data of a node that distributes power to downstream nodes, and the phases each is connected to.
// A downstream node is connected to as many of the node's phases as it has poles.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Electrical
{
    public class AnalyticalPowerDistributableNodeData : AnalyticalDistributionNodePropertyData
    {
        internal const string NumberOfPhases = "NumberOfPhases";

        internal AnalyticalPowerDistributableNodeData(ElectricalAnalyticalNode node) : base(node) { }

        /// <summary>The nodes fed from this one, by name, then id.</summary>
        public IList<ElementId> GetSortedDownstreamNodeIds() =>
            Node.Document.AllElements.OfType<ElectricalAnalyticalNode>()
                .Where(e => e.LookupParameter("UpstreamNode")?.AsElementId().Value == Node.Id.Value)
                .OrderBy(e => e.Name, StringComparer.OrdinalIgnoreCase).ThenBy(e => e.Id.Value)
                .Select(e => e.Id).ToList();

        /// <summary>The phases of this node that the downstream node may be connected to: those with as many phases as it has poles.</summary>
        public IList<ElectricalConnectedPhases> GetAllAvailableConnectedPhasesOnDownstream(ElementId downstreamNodeId)
        {
            var poles = Downstream(downstreamNodeId).LookupParameter("NumberOfPoles")?.AsInteger() ?? 1;
            var phases = "ABC".Substring(0, Math.Min(3, Math.Max(1, Node.LookupParameter(NumberOfPhases).AsInteger())));
            return Enum.GetValues(typeof(ElectricalConnectedPhases)).Cast<ElectricalConnectedPhases>()
                .Where(p => Letters(p).Length == poles && Letters(p).All(phases.Contains)).ToList();
        }

        /// <summary>The phases the downstream node is connected to; the first available ones when none were set.</summary>
        public ElectricalConnectedPhases GetConnectedPhasesOnDownstream(ElementId downstreamNodeId)
        {
            var stored = Downstream(downstreamNodeId).LookupParameter("ConnectedPhases")?.AsString();
            return stored != null && Enum.TryParse(stored, out ElectricalConnectedPhases phases)
                ? phases
                : GetAllAvailableConnectedPhasesOnDownstream(downstreamNodeId).FirstOrDefault();
        }

        public void SetConnectedPhasesOnDownstream(ElementId downstreamNodeId, ElectricalConnectedPhases connectedPhases)
        {
            if (!Node.Document.IsModifiable)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document can be changed only in a transaction.");
            }
            if (!GetAllAvailableConnectedPhasesOnDownstream(downstreamNodeId).Contains(connectedPhases))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException($"{connectedPhases} is not available on the downstream node.");
            }
            Downstream(downstreamNodeId).ParameterStore["ConnectedPhases"] = connectedPhases.ToString();
        }

        /// <summary>The phases' text as the host shows it, e.g. "A-B".</summary>
        public static string GetConnectedPhaseText(Document document, ElectricalConnectedPhases connectedPhases) =>
            string.Join("-", Letters(connectedPhases).Select(c => c.ToString()));

        private static string Letters(ElectricalConnectedPhases phases) => phases.ToString().Substring("Phase".Length);

        private Element Downstream(ElementId downstreamNodeId)
        {
            var node = Node.Document.GetElement(downstreamNodeId);
            if (node?.LookupParameter("UpstreamNode")?.AsElementId().Value != Node.Id.Value)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The element is not a downstream node of this node.");
            }
            return node;
        }
    }
}
