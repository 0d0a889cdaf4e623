/*
 * Serves the modeler's pane from the host side. Each part call builds a fresh mapping helper on
 * the active document, forwards the call to it and refreshes the part's view only when the helper
 * reports a change. A part's mapped elements are looked up through the helper; the pipe checks
 * narrow them to non-pipe elements, and the show calls select those elements and zoom to them. The
 * project link (region, id, name, thumbnail) is read from the document's storage, and switching or
 * choosing a project goes through the project dialog and GlobalInfo. The entitlement answer is
 * cached in a field until ResetEntitlement clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PnIDModeler;
using PnIDModeler.Models;
using PnIDModeler.ViewModels;
using RevitModelingHost.RevitHelpers;

namespace RevitModelingHost
{
    /// <summary>
    /// The host side of the modeler's pane: parts of the P&amp;ID project are placed as model elements, mapped to the
    /// selected ones, ignored or cleared in the active document (through its mapping helper).
    /// </summary>
    public class RevitHostApp : IHostApp
    {
        /// <summary>The add-in's id, for the telemetry.</summary>
        public static AddInId AddinIdForUPI { get; set; }

        /// <summary>
        /// Set from outside the class; IsAppClosing only reports this flag.
        /// </summary>
        public bool IsRevitClosing { get; set; }

        /// <summary>The entitlement answer, asked once until reset.</summary>
        private bool? m_hasEntitlement;

        public bool IsAppClosing() => IsRevitClosing;

        /// <summary>
        /// Null when there is no UI application or no open document; every document access below
        /// starts here, so each call sees whichever document is active at that moment.
        /// </summary>
        private static UIDocument ActiveUIDocument => GlobalInfo.s_UIApplication?.ActiveUIDocument;

        private static Document ActiveDocument => ActiveUIDocument?.Document;

        /// <summary>
        /// A new helper over new instance-mapping data is made on every call, so nothing is cached
        /// between calls; it is null without an active document, which callers turn into a no-op or
        /// a default.
        /// </summary>
        private static PnIdMappingHelper Helper()
        {
            Document doc = ActiveDocument;
            return doc == null ? null : new PnIdMappingHelper(doc, new DocumentInstancemappingData(doc));
        }

        /// <summary>Places the part with the family type that the settings map its class to, and selects it.</summary>
        public void PlacePart(PartInfoViewModel partInfo, int Index = 0)
        {
            PnIdMappingHelper helper = Helper();
            if (helper == null)
                return;
            // The helper returns null with an error text when the part can't be placed, for
            // example when its class has no mapped family type; the error is then shown with the
            // hint to map the class.
            ElementId placed = helper.PlacePart(partInfo, Index, out string error);
            if (placed == null)
            {
                ReportError(error, "Map the class in the P&ID Modeler Settings first.");
                return;
            }
            // The view is refreshed before the placed element becomes the only selection.
            partInfo.InvalidateView();
            ActiveUIDocument.Selection.SetElementIds(new List<ElementId> { placed });
        }

        /// <summary>Maps the part to the model elements that are selected.</summary>
        public void MapPart(PartInfoViewModel partInfo)
        {
            ICollection<ElementId> selected = ActiveUIDocument?.Selection.GetElementIds();
            // Both no selection and no active document give the same warning and leave the mapping
            // unchanged.
            if (selected == null || selected.Count == 0)
            {
                ReportError("Select the model elements to map the P&ID part to.");
                return;
            }
            Helper().MapPart(partInfo, selected);
            partInfo.InvalidateView();
        }

        public void ClearMap(PartInfoViewModel partInfo)
        {
            // The view is refreshed only when the helper reports a change; without a document the
            // null-conditional yields null, which is not true, so nothing happens.
            if (Helper()?.ClearMap(partInfo) == true)
                partInfo.InvalidateView();
        }

        public void IgnorePart(PartInfoViewModel partInfo, Boolean bIgnore)
        {
            if (Helper()?.IgnorePart(partInfo, bIgnore) == true)
                partInfo.InvalidateView();
        }

        /// <summary>
        /// Without an active document every part reads as NotMapped.
        /// </summary>
        public PartStatus GetPartStatus(PartInfoViewModel partInfo) => Helper()?.GetPartStatus(partInfo) ?? PartStatus.NotMapped;

        /// <summary>
        /// Connected here means at least one mapped element; without a document the count is null
        /// and the comparison is false.
        /// </summary>
        public bool IsPartConnected(PartInfoViewModel partInfo) => Helper()?.MappedElements(partInfo, out bool ignored).Count > 0;

        public List<PnIdRevitPropertyMapping> GetPartMatchStatus(PartInfoViewModel partInfo) => Helper()?.GetPartMatchStatus(partInfo) ?? new List<PnIdRevitPropertyMapping>();

        /// <summary>The mapped elements of a pipe position that are no pipes (fittings and parts the diagram doesn't show).</summary>
        private static List<Element> AdditionalParts(PartInfoViewModel partInfo) =>
            Helper()?.MappedElements(partInfo, out bool ignored).Where(e => e.Category?.BuiltInCategory != BuiltInCategory.OST_PipeCurves).ToList() ?? new List<Element>();

        public Boolean DoesPipePartContainAdditionalParts(PartInfoViewModel partInfo, int Index, out List<string> additionalPartNames)
        {
            // Only pipe line rows are checked, and other rows give an empty list and false.
            // Example: a pipe line mapped to two pipes and one valve yields just the valve's name.
            additionalPartNames = partInfo.RowType == PartRowType.PipeLines ? AdditionalParts(partInfo).Select(e => e.Name).ToList() : new List<string>();
            return additionalPartNames.Count > 0;
        }

        private static void ShowElements(ICollection<ElementId> ids)
        {
            // Does nothing without a document or for an empty id set; otherwise the ids become the
            // selection and the view zooms to them.
            if (ActiveUIDocument == null || ids.Count == 0)
                return;
            ActiveUIDocument.Selection.SetElementIds(ids);
            ActiveUIDocument.ShowElements(ids);
        }

        public void ShowAdditionalPartsOfPipePart(PartInfoViewModel partInfo, int Index) => ShowElements(AdditionalParts(partInfo).Select(e => e.Id).ToList());

        /// <summary>
        /// Shows every element mapped to the part, pipes included; the empty fallback list makes
        /// this a no-op without a document.
        /// </summary>
        public void ShowEndsOfDisconnectedPart(PartInfoViewModel partInfo, int Index) =>
            ShowElements(Helper()?.MappedElements(partInfo, out bool ignored).Select(e => e.Id).ToList() ?? new List<ElementId>());

        public AddInId getAddinIdForUPI() => AddinIdForUPI;

        /// <summary>
        /// A warning dialog titled with the modeler's name; the second text is optional and
        /// defaults to empty.
        /// </summary>
        public void ReportError(string mainInstruction, string mainContent = "")
        {
            TaskDialog dialog = new TaskDialog(Resources.ResourceMain.PnIDModeler);
            dialog.MainInstruction = mainInstruction;
            dialog.MainContent = mainContent;
            dialog.MainIcon = TaskDialogIcon.TaskDialogIconWarning;
            dialog.Show();
        }

        /// <summary>After a project sync: the storages of the document's lines and end parts are set up from the API context.</summary>
        public void UpdateInstanceMappingStorage(int docHash)
        {
            Document doc = GlobalInfo.getDocument(docHash);
            PnIdModelerContext context = PnIdModelerContext.getPnIDModelerContext(docHash);
            // The document and the modeler context are both looked up by the document hash; if
            // either is missing or no project is selected, the sync is skipped.
            if (doc == null || context == null || context.SelectedProject == null)
                return;
            PnIDKey projectKey = PnIDKey.NewProjectIdKey(context.SelectedProject.Id);
            // The distinct, non-empty line ids of all the project's parts; parts on lines A, A and
            // one with an empty id give the set {A}.
            HashSet<string> lines = new HashSet<string>(context.getAllPartsByProject(projectKey).Select(p => p.LineId).Where(id => !string.IsNullOrEmpty(id)));
            SyncPnIDProjectEventHandler.raiseNewEvent(docHash, lines, context.getAllNonPipeStartAndEndPartsByProject(projectKey));
        }

        /// <summary>
        /// 0 without an active document; otherwise the same hash that the contexts and documents
        /// are keyed on.
        /// </summary>
        public int getCurrentRevitDocHashCode() => ActiveDocument?.GetHashCode() ?? 0;

        public string GetAssociatedPnIdProjectRegion() => ActiveDocument == null ? null : PnIDDataStorageUtils.GetAssociatedProjectRegion(ActiveDocument);

        public string GetAssociatedPnIdProjectId() => ActiveDocument == null ? null : PnIDDataStorageUtils.GetAssociatedProjectIdData(ActiveDocument);

        public string GetAssociatedProjectName() => ActiveDocument == null ? null : PnIDDataStorageUtils.GetAssociatedProjectName(ActiveDocument);

        public object GetAssociatedProjectImage()
        {
            string thumbnail = ActiveDocument == null ? null : PnIDDataStorageUtils.GetAssociatedProjectThumbnail(ActiveDocument);
            // A null or empty stored thumbnail gives no image.
            if (string.IsNullOrEmpty(thumbnail))
                return null;
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            // The stored thumbnail is Base64 text, and its decoded bytes serve as the image's
            // stream.
            image.StreamSource = new System.IO.MemoryStream(Convert.FromBase64String(thumbnail));
            image.EndInit();
            return image;
        }

        /// <summary>Links the active document to another project of the associated region, keeping the settings.</summary>
        public Boolean SwitchPnIDProject(string projectId, string projectName)
        {
            Document doc = ActiveDocument;
            if (doc == null)
                return false;
            // The project is looked up in the region the document is already linked to; a null
            // project returns false and leaves the link unchanged.
            CloudDocProject project = P360OpenProjectDialogViewModel.OpenPnIdProject(GetAssociatedPnIdProjectRegion(), projectId);
            return project != null && GlobalInfo.changeAssociatedPnIdProject(doc, project, true);
        }

        /// <summary>Opens the associated project, or lets the user choose a cloud project and links the document to it.</summary>
        public void invokeOpenProjectDialog(Boolean bOpenAssociatedProject)
        {
            Document doc = ActiveDocument;
            if (doc == null)
                return;
            // When the associated project is requested and a project id is stored, that project
            // opens and no dialog is shown; an empty id falls through to the chooser.
            if (bOpenAssociatedProject && !string.IsNullOrEmpty(PnIDDataStorageUtils.GetAssociatedProjectIdData(doc)))
            {
                GlobalInfo.openAssociatedPnIdProject(doc, true);
                return;
            }
            P360OpenProjectDialogViewModel viewModel = new P360OpenProjectDialogViewModel();
            ClientApp.ProjectSelectionViewModel = viewModel;
            P360OpenProjectDialog dialog = new P360OpenProjectDialog();
            dialog.DataContext = viewModel;
            dialog.ShowDialog();
            // The link changes only when the dialog was confirmed with a project chosen;
            // cancelling leaves the document as it was.
            if (viewModel.DialogResult == true && viewModel.SelectedProject != null)
                GlobalInfo.changeAssociatedPnIdProject(doc, viewModel.SelectedProject, true);
        }

        public void ResetEntitlement()
        {
            // Clearing the cache makes the next HasEntitlement call ask the server again.
            m_hasEntitlement = null;
        }

        /// <summary>The signed-in user's cloud entitlement, as the host's entitlement server answers it; none without a server.</summary>
        public Boolean HasEntitlement()
        {
            // Only the first call asks the server. A missing server counts as no entitlement, and
            // that false answer is cached too until ResetEntitlement runs.
            if (m_hasEntitlement == null)
            {
                var server = EntitlementExternalServiceUtils.GetEntitlementExternalServer();
                m_hasEntitlement = server != null && server.HasCloudModelEntitlement(false);
            }
            return m_hasEntitlement.Value;
        }

        public Boolean IsDockableWindowVisible() => DockableWindowUtils.IsDockableWindowVisible(GlobalInfo.s_UIApplication);

        public void LaunchHelp(string productName, Guid helpPageGuid)
        {
            // The help context id is the product name and the page guid in hyphenated form, joined
            // by a colon.
            new ContextualHelp(ContextualHelpType.ContextId, productName + ":" + helpPageGuid.ToString("D")).Launch();
        }

        public void LaunchRevitHelp(string contextId) => Utils.LaunchRevitHelp(contextId);

        public void PnidJournalComment(string callersName, string message)
        {
            // Nothing is written without a UI application; each journal line starts with a fixed
            // prefix and the caller's name.
            GlobalInfo.s_UIApplication?.Application.WriteJournalComment("PnIDModeler " + callersName + ": " + message, false);
        }
    }
}
