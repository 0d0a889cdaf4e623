/*
 * Builds the view model for the selected upstream node. It resolves the node and its distributable
 * data, then creates one DownstreamNodeViewModel per downstream id, in the order
 * GetSortedDownstreamNodeIds returns them. Each child receives the upstream id, so it reads and
 * writes phases through that node's data. Name exposes the upstream node's name for binding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;

namespace Autodesk.Revit.Addin.ElectricalAnalyticalPowerDistributableNodeUI
{
    /// <summary>
    /// This class is the ViewModel for a node that has downstream nodes
    /// </summary>
    internal class PowerDistributableNodeViewModel
    {
        private readonly IList<DownstreamNodeViewModel> m_downstreamNodeVMs = new List<DownstreamNodeViewModel>();
        private readonly ElectricalAnalyticalNode m_Node;

        /// <summary>
        /// All the downstream nodes
        /// </summary>
        public IList<DownstreamNodeViewModel> DownstreamNodeVMs
        {
            get
            {
                return m_downstreamNodeVMs;
            }
        }

        public string Name
        {
            get
            {
                return m_Node.Name;
            }
        }

        public PowerDistributableNodeViewModel(Document document, ElementId nodeId)
        {
            // Throws rather than leaving an empty list when the id is not an analytical node or
            // its data is not distributable.
            m_Node = document.GetElement(nodeId) as ElectricalAnalyticalNode
                ?? throw new NullReferenceException("ElectricalAnalyticalNode is null");
            AnalyticalPowerDistributableNodeData currentDistributableData = m_Node.GetAnalyticalPropertyData() as AnalyticalPowerDistributableNodeData
                ?? throw new NullReferenceException("AnalyticalPowerDistributableNodeData is null");

            IEnumerable<Element> downstreamNodes = currentDistributableData.GetSortedDownstreamNodeIds()
                .Select(downstreamNodeId => document.GetElement(downstreamNodeId));
            foreach (Element downstreamNode in downstreamNodes)
            {
                m_downstreamNodeVMs.Add(new DownstreamNodeViewModel(document, downstreamNode.Id, nodeId));
            }
        }
    }
}
