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

        public void SetElementIds(ICollection<ElementId> elementIds)
        {
            m_selected = elementIds.ToList();
            m_picked = 0;
            m_references = new List<Reference>();
        }

        private int m_picked;

        /// <summary>Stand-in plumbing: the elements the user picks when a command asks; with none, the selected ones.</summary>
        public IList<ElementId> PickedElementIds
        {
            get => m_pickedElementIds;
            set
            {
                m_pickedElementIds = value;
                m_picked = 0;
            }
        }

        private IList<ElementId> m_pickedElementIds = new List<ElementId>();

        private List<Element> PickSource() => (PickedElementIds.Count > 0 ? PickedElementIds : GetElementIds()).Select(m_document.GetElement).Where(e => e != null).ToList();

        /// <summary>
        /// Lets the user pick one element (the prompt is printed): the stand-in's user picks the elements to pick (or the selected ones) in turn, the next
        /// one that the filter allows, a whole element for an element or subelement pick; with none left the pick is cancelled.
        /// </summary>
        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            System.Console.WriteLine($"[pick] {statusPrompt}");
            var selected = PickSource();
            for (; m_picked < selected.Count; m_picked++)
            {
                if ((objectType == ObjectType.Element || objectType == ObjectType.Subelement) && (selectionFilter == null || selectionFilter.AllowElement(selected[m_picked])))
                {
                    return new Reference(selected[m_picked++]);
                }
            }
            throw new Autodesk.Revit.Exceptions.OperationCanceledException("The pick was cancelled.");
        }

        public Reference PickObject(ObjectType objectType, string statusPrompt) => PickObject(objectType, null, statusPrompt);

        /// <summary>Lets the user pick elements, those given picked already.</summary>
        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt, IList<Reference> pPreSelected)
        {
            var picked = PickObjects(objectType, selectionFilter, statusPrompt);
            return pPreSelected.Where(r => !picked.Any(p => p.ElementId == r.ElementId)).Concat(picked).ToList();
        }

        /// <summary>
        /// Lets the user pick elements (the prompt is printed): the stand-in's user picks the elements to pick (or the selected ones) that the filter allows,
        /// a whole element for an element pick.
        /// </summary>
        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            System.Console.WriteLine($"[pick] {statusPrompt}");
            return PickSource()
                .Where(e => objectType == ObjectType.Element && (selectionFilter == null || selectionFilter.AllowElement(e)))
                .Select(e => new Reference(e)).ToList();
        }

        public void SetReferences(IList<Reference> references)
        {
            SetElementIds(references.Select(r => r.ElementId).Distinct().ToList());
            m_references = references.ToList();
        }

        private List<Reference> m_references = new List<Reference>();

        /// <summary>References to the selected elements: those last set as references (such as an element of a linked model) where they still are.</summary>
        public IList<Reference> GetReferences()
        {
            var ids = GetElementIds();
            var kept = m_references.Where(r => ids.Contains(r.ElementId)).ToList();
            return kept.Concat(ids.Where(id => !kept.Any(r => r.ElementId == id)).Select(id => new Reference(m_document.GetElement(id)))).ToList();
        }
    }
}
