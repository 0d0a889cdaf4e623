// Stand-in for the host's API: raised after the user's selection changed in a document.
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Events
{
    public class SelectionChangedEventArgs : System.EventArgs
    {
        private readonly Document m_document;
        private readonly IList<Reference> m_references;

        /// <summary>Stand-in plumbing: the host raises it with the document and its new selection.</summary>
        public SelectionChangedEventArgs(Document document, IList<Reference> references)
        {
            m_document = document;
            m_references = references;
        }

        public Document GetDocument() => m_document;

        public IList<Reference> GetReferences() => m_references;
    }
}
