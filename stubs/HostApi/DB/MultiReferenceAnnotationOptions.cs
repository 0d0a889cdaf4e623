// Stand-in for the host's API: the settings of a multi-reference annotation.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class MultiReferenceAnnotationOptions
    {
        private List<ElementId> m_elements = new List<ElementId>();

        public ICollection<ElementId> GetElementsToDimension() => new List<ElementId>(m_elements);

        public void SetElementsToDimension(ICollection<ElementId> elementIds) => m_elements = new List<ElementId>(elementIds);
    }
}
