// Stand-in for the host's API: the changes an updater is run on.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class UpdaterData
    {
        private readonly Document m_document;
        private readonly ICollection<ElementId> m_added;
        private readonly ICollection<ElementId> m_modified;
        private readonly ICollection<ElementId> m_deleted;

        /// <summary>Stand-in plumbing: the host makes it from the transaction's changes.</summary>
        public UpdaterData(Document document, ICollection<ElementId> added, ICollection<ElementId> modified, ICollection<ElementId> deleted)
        {
            m_document = document;
            m_added = added;
            m_modified = modified;
            m_deleted = deleted;
        }

        public Document GetDocument() => m_document;
        public ICollection<ElementId> GetAddedElementIds() => m_added;
        public ICollection<ElementId> GetModifiedElementIds() => m_modified;
        public ICollection<ElementId> GetDeletedElementIds() => m_deleted;
    }
}
