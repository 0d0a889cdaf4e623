// Stand-in for the host's API: a failure (warning or error) to post on the document, with its failing elements.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class FailureMessage
    {
        private readonly FailureDefinitionId m_id;
        private readonly List<ElementId> m_failingElements = new List<ElementId>();

        public FailureMessage(FailureDefinitionId id)
        {
            m_id = id;
        }

        public FailureDefinitionId GetFailureDefinitionId() => m_id;
        public ICollection<ElementId> GetFailingElements() => new List<ElementId>(m_failingElements);
        public FailureMessage SetFailingElement(ElementId id)
        {
            m_failingElements.Clear();
            m_failingElements.Add(id);
            return this;
        }

        public FailureMessage SetFailingElements(ICollection<ElementId> ids)
        {
            m_failingElements.Clear();
            m_failingElements.AddRange(ids);
            return this;
        }
    }
}
