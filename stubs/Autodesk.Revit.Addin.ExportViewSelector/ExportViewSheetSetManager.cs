// Stand-in for the host's export view selector library: the view/sheet sets of the model that are published, in order.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Addin.ExportViewSelector
{
    public class ExportViewSheetSetManager
    {
        public static readonly int majorVersion = 3;
        public static readonly int minorVersion = 0;

        private Document m_document;
        private List<ElementId> m_ids = new List<ElementId>();

        private ExportViewSheetSetManager()
        {
        }

        public static ExportViewSheetSetManager Instance { get; } = new ExportViewSheetSetManager();

        /// <summary>Reads the published sets of the model into the manager.</summary>
        public void Initialize(Document document)
        {
            m_document = document;
            m_ids = ExportViewOptionHelper.Ids(document.ProjectInformation.ParameterStore, ExportViewOptionHelper.SheetSetIdsKey).ToList();
        }

        public ElementId[] GetExportViewSheetSetIdArray() => m_ids.ToArray();

        /// <summary>Keeps the published sets in the model (inside a transaction), written in the current version.</summary>
        public void SaveExportViewSheetSetIds(IList<ElementId> ids)
        {
            if (m_document == null || !m_document.IsModifiable)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The sets can be saved only inside a transaction of an initialized model.");
            }
            m_ids = ids.ToList();
            var store = m_document.ProjectInformation.ParameterStore;
            store[ExportViewOptionHelper.SheetSetIdsKey] = string.Join(",", m_ids.Select(id => id.Value));
            store[ExportViewOptionHelper.VersionKey] = $"{majorVersion}.{minorVersion}";
            store.Remove(ExportViewOptionHelper.ViewsKey);
        }
    }
}
