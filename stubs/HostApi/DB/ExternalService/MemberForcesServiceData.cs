// Stand-in for the host's API: what the host hands the member forces server: the document and the selected members.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExternalService
{
    public class MemberForcesServiceData
    {
        private readonly List<ElementId> m_elements;

        public MemberForcesServiceData(Document document, IEnumerable<ElementId> elements)
        {
            Document = document;
            m_elements = elements.ToList();
        }

        public Document Document { get; }

        public IList<ElementId> GetCurrentElements() => m_elements.ToList();
    }
}
