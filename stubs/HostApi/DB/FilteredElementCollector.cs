// Stand-in for the host's API: collects the document's elements that pass the filters given, in id order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Filters are kept as predicates that every element must pass, and each enumeration reads the
    /// document's elements again.
    /// </summary>
    public class FilteredElementCollector : IEnumerable<Element>
    {
        private readonly Document m_document;
        private readonly List<Func<Element, bool>> m_filters = new List<Func<Element, bool>>();

        public FilteredElementCollector(Document document)
        {
            m_document = document;
        }

        /// <summary>The elements visible in the view: those that no other view owns (the parameter OwnerViewId).</summary>
        public FilteredElementCollector(Document document, ElementId viewId) : this(document)
        {
            m_filters.Add(e => !e.ParameterStore.TryGetValue("OwnerViewId", out var owner) || owner == null || System.Convert.ToInt64(owner) == viewId.Value);
        }

        public FilteredElementCollector OfClass(Type type)
        {
            m_filters.Add(type.IsInstanceOfType);
            return this;
        }

        public FilteredElementCollector WherePasses(ElementFilter filter)
        {
            m_filters.Add(filter.PassesFilter);
            return this;
        }

        public FilteredElementCollector OfCategoryId(ElementId categoryId)
        {
            m_filters.Add(e => e.Category != null && e.Category.Id == categoryId);
            return this;
        }

        public IList<Element> ToElements() => this.ToList();

        public FilteredElementIterator GetElementIterator() => new FilteredElementIterator(GetEnumerator());

        public IList<ElementId> ToElementIds() => this.Select(e => e.Id).ToList();

        /// <summary>
        /// Unlike Revit, which throws when a collector with no filter applied is iterated, this
        /// stub gives every element in that case.
        /// </summary>
        public IEnumerator<Element> GetEnumerator() => m_document.AllElements.Where(e => m_filters.All(f => f(e))).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public FilteredElementCollector OfCategory(BuiltInCategory category) => OfCategoryId(new ElementId(category));
        public int GetElementCount() => this.Count();

        public FilteredElementCollector WhereElementIsElementType()
        {
            m_filters.Add(e => e is ElementType);
            return this;
        }

        public FilteredElementCollector WhereElementIsNotElementType()
        {
            m_filters.Add(e => !(e is ElementType));
            return this;
        }

        /// <summary>Keeps the elements that pass this collector's filters or the other's.</summary>
        public FilteredElementCollector UnionWith(FilteredElementCollector other)
        {
            var mine = m_filters.ToList();
            m_filters.Clear();
            m_filters.Add(e => mine.All(f => f(e)) || other.m_filters.All(f => f(e)));
            return this;
        }
    }
}
