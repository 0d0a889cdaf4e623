// Stand-in for the host's API: the elements the user has selected.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Selection
{
    public class Selection
    {
        private readonly Document m_document;
        private List<ElementId> m_selected = new List<ElementId>();

        internal Selection(Document document)
        {
            m_document = document;
        }

        public ICollection<ElementId> GetElementIds() => m_selected.Where(id => m_document.GetElement(id) != null).ToList();

        public void SetElementIds(ICollection<ElementId> elementIds) => m_selected = elementIds.ToList();

        /// <summary>
        /// Lets the user pick elements (the prompt is printed): the stand-in's user picks the selected elements that the filter allows,
        /// a whole element for an element pick.
        /// </summary>
        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            System.Console.WriteLine($"[pick] {statusPrompt}");
            return GetElementIds().Select(m_document.GetElement)
                .Where(e => objectType == ObjectType.Element && (selectionFilter == null || selectionFilter.AllowElement(e)))
                .Select(e => new Reference(e)).ToList();
        }

        public void SetReferences(IList<Reference> references) => m_selected = references.Select(r => r.ElementId).ToList();

        /// <summary>References to the selected elements.</summary>
        public IList<Reference> GetReferences() => GetElementIds().Select(id => new Reference(m_document.GetElement(id))).ToList();
    }
}
