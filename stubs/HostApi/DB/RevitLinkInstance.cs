// Stand-in for the host's API: an instance of a linked model in the host document. Its parameter "LinkPath" names the
// linked model's file (another model file of the host stand-in), read as the link's document when first asked for.
namespace Autodesk.Revit.DB
{
    public class RevitLinkInstance : Element
    {
        private Document m_linkDocument;

        public RevitLinkInstance(Document document) : base(document) { }

        /// <summary>The linked model's document; null when the link names no model file that can be read.</summary>
        public Document GetLinkDocument()
        {
            var path = ParameterValues.TryGetValue("LinkPath", out var value) ? value as string : null;
            if (m_linkDocument == null && System.IO.File.Exists(path) && Document.ModelReader != null)
            {
                m_linkDocument = Document.ModelReader(Document.Application, path);
                m_linkDocument.PathName = System.IO.Path.GetFullPath(path);
                m_linkDocument.IsLinked = true;
            }
            return m_linkDocument;
        }
    }
}
