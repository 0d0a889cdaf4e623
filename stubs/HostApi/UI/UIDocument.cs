// Stand-in for the host's API: a document as the user interface shows it, with its selection and active view.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
            Selection = new Autodesk.Revit.UI.Selection.Selection(document);
        }

        public Document Document { get; }
        public Autodesk.Revit.UI.Selection.Selection Selection { get; }
        public View ActiveView
        {
            get => Document.ActiveView;
            set => Document.ActiveView = value;
        }
        public View ActiveGraphicalView => ActiveView;

        public void RefreshActiveView() { }
    }
}
