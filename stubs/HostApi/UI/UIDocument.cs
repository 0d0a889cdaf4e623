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

        /// <summary>The running user interface of the document's application.</summary>
        public UIApplication Application => new UIApplication(Document.Application);

        /// <summary>The views open in the host's window: the stand-in's only one is the active view.</summary>
        public System.Collections.Generic.IList<UIView> GetOpenUIViews() =>
            ActiveView == null ? new UIView[0] : new[] { new UIView(ActiveView.Id) };

        public void RefreshActiveView() { }

        /// <summary>
        /// Saves the document under a name the user picks in the host's Save As dialog; the stand-in's dialog answers its default,
        /// the document's title in the host's default saving folder. Without the overwrite warning's answer an existing file is kept.
        /// </summary>
        public void SaveAs(UISaveAsOptions options)
        {
            var path = System.IO.Path.Combine(RecentFileProvider.GetDefaultLocalSavingFolder(), Document.Title + ".rvt");
            System.Console.WriteLine($"[SaveAs] {path}");
            Document.SaveAs(path, new SaveAsOptions { OverwriteExistingFile = !options.ShowOverwriteWarning });
        }

        /// <summary>Redraws every open view: the stand-in draws nothing, so the redraw is journaled.</summary>
        public void UpdateAllOpenViews() => Document.Application?.Journal?.WriteLine($"redraw: all open views of {Document.Title}");

        /// <summary>Zooms the active view to the elements: the stand-in draws nothing, so the zoom is journaled.</summary>
        public void ShowElements(System.Collections.Generic.ICollection<ElementId> elementIds) =>
            Document.Application?.Journal?.WriteLine("show: " + string.Join(" ", elementIds));
    }
}
