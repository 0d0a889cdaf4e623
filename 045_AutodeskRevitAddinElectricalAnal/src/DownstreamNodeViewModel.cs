/*
 * Builds the view model for one downstream node of the selected upstream analytical node. The
 * constructor resolves the upstream node's distributable data and the downstream element. It then
 * wraps every connected phase available for that downstream node and marks the one currently
 * assigned. Setting CurrentConnectedPhase writes the chosen phase straight into the upstream
 * node's data before updating the cached value. Edits therefore land in the document at once, and
 * the caller's open transaction decides whether they are kept.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;

namespace Autodesk.Revit.Addin.ElectricalAnalyticalPowerDistributableNodeUI
{
    /// <summary>
    /// This class is the ViewModel for a downstream node
    /// </summary>
    internal class DownstreamNodeViewModel
    {
        /// <summary>
        /// CustomizedConnectedPhase has no equality override, so this set compares wrappers by
        /// reference. It holds exactly the wrappers created in the constructor, one per available
        /// phase.
        /// </summary>
        private readonly ISet<CustomizedConnectedPhase> m_ConnectedPhases = new HashSet<CustomizedConnectedPhase>();
        private readonly Element m_downstreamNode;
        private readonly AnalyticalPowerDistributableNodeData m_currentDistributableData;
        private readonly Document m_document;
        /// <summary>
        /// Stays null when the phase reported for the downstream node matches none of the available
        /// phases.
        /// </summary>
        private CustomizedConnectedPhase m_currentConnectedPhase;
        private readonly string m_id;

        /// <summary>
        /// Downstream node name
        /// </summary>
        public string Name
        {
            get
            {
                return m_downstreamNode.Name;
            }
        }

        public string Id
        {
            get
            {
                return m_id;
            }
        }

        /// <summary>
        /// Downstream node current connected phase
        /// </summary>
        public CustomizedConnectedPhase CurrentConnectedPhase
        {
            get
            {
                return m_currentConnectedPhase;
            }
            set
            {
                // The document write happens first, so if it throws, the cached field keeps its
                // old value. A null value fails here on the property access.
                m_currentDistributableData.SetConnectedPhasesOnDownstream(m_downstreamNode.Id, value.AnalyticalConnectedPhase);
                m_currentConnectedPhase = value;
            }
        }

        /// <summary>
        /// The available connected phases for current downstream node
        /// </summary>
        public ISet<CustomizedConnectedPhase> AvailableConnectedPhases
        {
            get
            {
                return m_ConnectedPhases;
            }
        }


        public DownstreamNodeViewModel(Document document, ElementId downstreamNodeId, ElementId currentNodeId)
        {
            // Each lookup throws NullReferenceException with its own message instead of continuing
            // with null, so an id of the wrong kind fails construction.
            ElectricalAnalyticalNode currentNode = document.GetElement(currentNodeId) as ElectricalAnalyticalNode
                ?? throw new NullReferenceException("ElectricalAnalyticalNode node is null");
            m_currentDistributableData = currentNode.GetAnalyticalPropertyData() as AnalyticalPowerDistributableNodeData
                ?? throw new NullReferenceException("AnalyticalPowerDistributableNodeData is null");
            m_downstreamNode = document.GetElement(downstreamNodeId)
                ?? throw new NullReferenceException("Downstream node is null");
            Category category = m_downstreamNode.Category
                ?? throw new NullReferenceException("Category is null");
            // Joins category and element name. For example, category "Electrical Equipment" with
            // name "Panel A" gives "Electrical Equipment_Panel A". Two elements sharing both
            // category and name get the same Id.
            m_id = category.Name + "_" + Name;

            this.m_document = document;
            var connectedPhase = m_currentDistributableData.GetConnectedPhasesOnDownstream(m_downstreamNode.Id);

            foreach (ElectricalConnectedPhases eConnectedPhase in m_currentDistributableData.GetAllAvailableConnectedPhasesOnDownstream(m_downstreamNode.Id))
            {
                CustomizedConnectedPhase cConnectedPhase = new CustomizedConnectedPhase(this.m_document, eConnectedPhase);
                if (connectedPhase == eConnectedPhase)
                {
                    this.m_currentConnectedPhase = cConnectedPhase;
                }
                m_ConnectedPhases.Add(cConnectedPhase);
            }
        }

        public override string ToString()
        {
            return m_id;
        }
    }
}
