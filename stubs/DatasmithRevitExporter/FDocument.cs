// Stand-in for the outside exporter library: the direct link state of one host document, with one direct link per synced 3D view.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace DatasmithRevitExporter
{
    public class FDocument
    {
        private static readonly Dictionary<Document, FDocument> Documents = new Dictionary<Document, FDocument>();

        private FDocument(Document document)
        {
            RevitDoc = document;
        }

        public static FDocument ActiveDocument { get; private set; }

        public Document RevitDoc { get; }
        public List<FDirectLink> DirectLinkInstances { get; } = new List<FDirectLink>();
        public FDirectLink ActiveDirectLinkInstance { get; private set; }

        public static void SetActiveDocument(Document document)
        {
            if (!Documents.TryGetValue(document, out FDocument found))
            {
                found = Documents[document] = new FDocument(document);
            }
            ActiveDocument = found;
        }

        public static void Destroy(Document document)
        {
            if (Documents.TryGetValue(document, out FDocument found))
            {
                found.DisableActiveDirectInstance();
                found.DirectLinkInstances.Clear();
                Documents.Remove(document);
            }
            if (ActiveDocument?.RevitDoc == document)
            {
                ActiveDocument = null;
            }
        }

        internal static void DestroyAll()
        {
            foreach (Document document in Documents.Keys.ToList())
            {
                Destroy(document);
            }
        }

        internal static IEnumerable<FDocument> All => Documents.Values;

        /// <summary>The view's direct link becomes the active one; a view not linked yet gets a new link.</summary>
        public void SetActiveDirectLinkInstance(View3D view)
        {
            FDirectLink link = DirectLinkInstances.FirstOrDefault(instance => instance.SyncViewId == view.Id);
            if (link == null)
            {
                link = new FDirectLink(this, view);
                DirectLinkInstances.Add(link);
            }
            ActiveDirectLinkInstance = link;
        }

        public void DisableActiveDirectInstance()
        {
            if (ActiveDirectLinkInstance != null)
            {
                ActiveDirectLinkInstance.bAutoSync = false;
                ActiveDirectLinkInstance = null;
            }
        }
    }
}
