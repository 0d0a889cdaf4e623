// Stand-in for the host's API: what the host hands the structural sections server: the document and the families being edited.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Structure
{
    public class StructuralSectionsServiceData
    {
        private readonly List<ElementId> m_elements;

        public StructuralSectionsServiceData(Document document, IEnumerable<ElementId> elements)
        {
            Document = document;
            m_elements = elements.ToList();
        }

        public Document Document { get; }

        public IList<ElementId> GetCurrentElements() => m_elements.ToList();
    }
}
