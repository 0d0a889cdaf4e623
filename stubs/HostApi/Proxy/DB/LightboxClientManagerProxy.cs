// Stand-in for the host's API: the host's side of the coordination-model client: the elements drawn with temporary
// graphics overrides and the references highlighted, per document, the redraws asked for, and the changes requests
// that the add-in reported executed. The host's drawing is not rebuilt, so a redraw is journaled.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Proxy.DB
{
    public class LightboxClientManagerProxy
    {
        private static readonly LightboxClientManagerProxy s_instance = new LightboxClientManagerProxy();
        private readonly ConditionalWeakTable<Document, HashSet<ElementId>> m_overrides = new ConditionalWeakTable<Document, HashSet<ElementId>>();
        private readonly ConditionalWeakTable<Document, List<Reference>> m_highlighted = new ConditionalWeakTable<Document, List<Reference>>();

        public static LightboxClientManagerProxy GetInstance() => s_instance;

        public ISet<ElementId> GetTemporaryGraphicsOverrides(Document document) => new HashSet<ElementId>(m_overrides.GetOrCreateValue(document));

        public void AddTemporaryGraphicsOverrides(Document document, ISet<ElementId> ids) => m_overrides.GetOrCreateValue(document).UnionWith(ids);

        public void RemoveTemporaryGraphicsOverrides(Document document, ISet<ElementId> ids) => m_overrides.GetOrCreateValue(document).ExceptWith(ids);

        /// <summary>The references drawn highlighted in the document, in place of those before; an empty list clears them.</summary>
        public void HighlightReferences(Document document, IList<Reference> references)
        {
            var highlighted = m_highlighted.GetOrCreateValue(document);
            highlighted.Clear();
            highlighted.AddRange(references);
        }

        /// <summary>Stand-in plumbing: the references highlighted in the document.</summary>
        public IList<Reference> GetHighlightedReferences(Document document) => m_highlighted.GetOrCreateValue(document).AsReadOnly();

        public void RequestGraphicalUpdateForElements(Document document, ISet<ElementId> ids) =>
            document.Application?.Journal.WriteLine("redraw: " + string.Join(" ", ids));

        public void ChangesRequestForElementExecuted(Document document, ElementId id, string request) =>
            document.Application?.Journal.WriteLine($"changes request executed: {request} {id}");
    }
}
