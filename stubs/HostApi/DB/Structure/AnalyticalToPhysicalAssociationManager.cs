// Stand-in for the host's API: the associations between analytical elements (analytical members and panels) and the
// physical structural elements (walls, columns, framing) they stand for; each element keeps the ids of its counterparts
// in its parameter "AssociatedElements" ("11 12"), so they are saved with the model.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Structure
{
    public class AnalyticalToPhysicalAssociationManager
    {
        private const string AssociatedParameter = "AssociatedElements";
        /// <summary>
        /// Only walls, structural columns and structural framing count as physical in this stub, so
        /// IsPhysicalElement returns false for a structural floor or foundation and AddAssociation
        /// rejects it. In the host, structural floors and foundations can also be associated with
        /// analytical elements.
        /// </summary>
        private static readonly BuiltInCategory[] s_physical = { BuiltInCategory.OST_Walls, BuiltInCategory.OST_StructuralColumns, BuiltInCategory.OST_StructuralFraming };
        private readonly Document m_document;

        private AnalyticalToPhysicalAssociationManager(Document document) { m_document = document; }

        public static AnalyticalToPhysicalAssociationManager GetAnalyticalToPhysicalAssociationManager(Document document) => new AnalyticalToPhysicalAssociationManager(document);

        public static bool IsAnalyticalElement(Document document, ElementId id)
        {
            var element = document.GetElement(id);
            return element is AnalyticalMember || element?.Category?.BuiltInCategory == BuiltInCategory.OST_AnalyticalMember
                || element?.Category?.BuiltInCategory == BuiltInCategory.OST_AnalyticalPanel;
        }

        public static bool IsPhysicalElement(Document document, ElementId id)
        {
            var category = document.GetElement(id)?.Category;
            return category != null && s_physical.Contains(category.BuiltInCategory);
        }

        /// <summary>Associates the analytical elements with the physical ones, each with all of the others; only inside a transaction.</summary>
        public void AddAssociation(ISet<ElementId> analyticalElementIds, ISet<ElementId> physicalElementIds)
        {
            if (!m_document.IsModifiable)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not modifiable: no transaction is open.");
            }
            if (analyticalElementIds.Count == 0 || physicalElementIds.Count == 0
                || !analyticalElementIds.All(id => IsAnalyticalElement(m_document, id)) || !physicalElementIds.All(id => IsPhysicalElement(m_document, id)))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("Each element must be analytical on one side and physical on the other.");
            }
            Add(analyticalElementIds, physicalElementIds);
            Add(physicalElementIds, analyticalElementIds);
        }

        /// <summary>Removes the element's associations, from it and from its counterparts; only inside a transaction.</summary>
        /// <summary>The one element associated with this one; invalid when it has none or several.</summary>
        public ElementId GetAssociatedElementId(ElementId id)
        {
            var store = m_document.GetElement(id)?.ParameterStore;
            if (store == null || !store.TryGetValue(AssociatedParameter, out var value))
            {
                return ElementId.InvalidElementId;
            }
            var counterparts = ((string)value).Split(' ').Where(t => t.Length > 0).ToList();
            return counterparts.Count == 1 ? new ElementId(long.Parse(counterparts[0])) : ElementId.InvalidElementId;
        }

        /// <summary>The elements associated with this one.</summary>
        public ISet<ElementId> GetAssociatedElementIds(ElementId id)
        {
            var store = m_document.GetElement(id)?.ParameterStore;
            return new HashSet<ElementId>(store != null && store.TryGetValue(AssociatedParameter, out var value)
                ? ((string)value).Split(' ').Where(t => t.Length > 0).Select(t => new ElementId(long.Parse(t))) : Enumerable.Empty<ElementId>());
        }

        public void RemoveAssociation(ElementId id)
        {
            if (!m_document.IsModifiable)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not modifiable: no transaction is open.");
            }
            var store = m_document.GetElement(id)?.ParameterStore;
            if (store == null || !store.TryGetValue(AssociatedParameter, out var value))
            {
                return;
            }
            store.Remove(AssociatedParameter);
            foreach (var counterpart in ((string)value).Split(' ').Where(t => t.Length > 0))
            {
                var other = m_document.GetElement(new ElementId(long.Parse(counterpart)))?.ParameterStore;
                if (other != null && other.TryGetValue(AssociatedParameter, out var kept))
                {
                    var left = ((string)kept).Split(' ').Where(t => t.Length > 0 && t != id.ToString()).ToList();
                    if (left.Count > 0) other[AssociatedParameter] = string.Join(" ", left); else other.Remove(AssociatedParameter);
                }
            }
        }

        private void Add(ISet<ElementId> ids, ISet<ElementId> counterparts)
        {
            foreach (var id in ids)
            {
                var store = m_document.GetElement(id).ParameterStore;
                var kept = store.TryGetValue(AssociatedParameter, out var value) ? ((string)value).Split(' ').Where(t => t.Length > 0) : Enumerable.Empty<string>();
                store[AssociatedParameter] = string.Join(" ", kept.Union(counterparts.Select(c => c.ToString())));
            }
        }
    }
}
