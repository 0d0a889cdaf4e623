/*
 * Pairs a Revit connected-phase value with a display string computed once from the document. A
 * list can then show readable text while keeping the underlying enum value for writing back.
 * ToString returns the same cached text, so bound controls can display it without a template.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;

namespace Autodesk.Revit.Addin.ElectricalAnalyticalPowerDistributableNodeUI
{
    /// <summary>
    /// This class is designed for display purpose
    /// </summary>
    internal class CustomizedConnectedPhase
    {
        private ElectricalConnectedPhases m_connectedPhase;
        private readonly Document m_document;
        private readonly string m_text;

        public ElectricalConnectedPhases AnalyticalConnectedPhase
        {
            get
            {
                return m_connectedPhase;
            }
        }

        public string Text
        {
            get
            {
                return m_text;
            }
        }

        public CustomizedConnectedPhase(Document document, ElectricalConnectedPhases eConnectedPhase)
        {
            m_document = document;
            m_connectedPhase = eConnectedPhase;
            // Computed once here. Text and ToString both return this stored string, so it is not
            // recalculated if the document changes afterwards.
            m_text = AnalyticalPowerDistributableNodeData.GetConnectedPhaseText(m_document, m_connectedPhase);
        }

        public override string ToString()
        {
            return m_text;
        }
    }
}
