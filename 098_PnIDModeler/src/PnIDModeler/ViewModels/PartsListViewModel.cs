/*
 * Drives the parts list panel for one selected pipe line and branch, mapping row clicks to place,
 * map, clear-mapping, ignore, zoom and branch-switch actions. Selection state (line, branch, part)
 * lives in the PnIdModelerContext singleton, not in this object, so every part property is
 * recomputed from that context on each read and the view is told through RaisePropertyChanged.
 * Each command resolves the clicked id against StartPart, then EndPart, then the inline PartsList,
 * acts on the first match, and hands the work to ClientApp.HostApp. The viewer side is reached
 * through JavaScriptInteractor, which ViewerPanelViewModel assigns after construction; drawing
 * switches and node selection depend on it being set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using PnIDModeler.Models;
using System.Collections.ObjectModel;
using Autodesk.ProcessPower.P360.Data;
using System.Windows.Threading;
using System.Windows.Automation;
using Autodesk.Revit;
using System.Windows.Automation.Peers;
using static PnIDModeler.ClientApp;
using RelayCommand = UserInterfaceUtility.MVVM.RelayCommand<object>;

namespace PnIDModeler.ViewModels
{
    /// <summary>
    /// The View Model for the Parts List view.
    /// </summary>
    public class PartsListViewModel : ModelingViewModel
    {

        /// <summary>
        /// Mode used only while a journal is replaying: PlacePart reads it to route a replayed row
        /// click to ClearMap, IgnorePart or MapPart instead of placing. The constructor starts it
        /// at PlacePart.
        /// </summary>
        public PartsListClickType ClickType;
        #region Commands

        /// <summary>
        /// Gets the Place Part command.
        /// </summary>
        public ICommand PlacePartCommand
        {
            get { return _PlacePartCommand; }
            set { _PlacePartCommand = value; }
        }

        /// <summary>
        /// Gets the Map to Existing command.
        /// </summary>
        public ICommand MapPartCommand
        {
            get { return _MapPartCommand; }
            set { _MapPartCommand = value; }
        }

        /// <summary>
        /// Gets the Clear Map command.
        /// </summary>
        public ICommand ClearMapCommand
        {
            get { return _ClearMapCommand; }
            set { _ClearMapCommand = value; }
        }

        /// <summary>
        /// Gets the Ignore part command.
        /// </summary>
        public ICommand IgnorePartCommand
        {
            get { return _IgnorePartCommand; }
            set { _IgnorePartCommand = value; }
        }

        /// <summary>
        /// Gets the Zoom To Part command.
        /// </summary>
        public ICommand ZoomToPartCommand
        {
            get { return _ZoomToPartCommand; }
            set { _ZoomToPartCommand = value; }
        }

        /// <summary>
        /// Gets the Branch List command.
        /// </summary>
        public ICommand BranchListCommand
        {
            get { return _BranchListCommand; }
            set { _BranchListCommand = value; }
        }

        /// <summary>
        /// Gets the interactonobj.
        /// </summary>
        public JavaScriptInteractionObj JavaScriptInteractor {
            // ViewerPanelViewModel sets this right after constructing the view model; ShowDrawing
            // and ZoomAndSelectPart dereference it without a null check, so it must be set before
            // those paths run.
            get { return _JavaScriptInteractionObj; }
            set { _JavaScriptInteractionObj = value; }
        }

        #endregion // Commands

        #region Private Member Variables


        /// <summary>
        /// The Place Part command object.
        /// </summary>
        private ICommand _PlacePartCommand;

        /// <summary>
        /// The Map to Existing command object.
        /// </summary>
        private ICommand _MapPartCommand;

        /// <summary>
        /// The Clear Map command object.
        /// </summary>
        private ICommand _ClearMapCommand;

        /// <summary>
        /// The Ignore part command object.
        /// </summary>
        private ICommand _IgnorePartCommand;

        /// <summary>
        /// The Zoom To Part command object.
        /// </summary>
        private ICommand _ZoomToPartCommand;

        /// <summary>
        /// The Branch List command object.
        /// </summary>
        private ICommand _BranchListCommand;
        #endregion // Private Member Variables

        private JavaScriptInteractionObj _JavaScriptInteractionObj;

        #region Public Properties

        /// <summary>
        /// Gets the selected line.
        /// </summary>
        public LineInfoViewModel SelectedLine
        {
            get
            {
                // The selection is kept on the shared context so other view models see the same
                // line; with no context the getter yields null and the setter does nothing.
                PnIdModelerContext context = PnIdModelerContext.getPnIdModelerContext();
                if (context == null)
                {
                    return null;
                }
                return context.SelectedLineInfo;
            }
            set
            {
                PnIdModelerContext context = PnIdModelerContext.getPnIdModelerContext();
                if (context == null)
                {
                    return;
                }
                // Changing the line changes what StartPart, EndPart and PartsList resolve to only
                // through the branch key, so callers that switch lines also raise those names, as
                // ShowBranchList does.
                context.SelectedLineInfo = value;
                RaisePropertyChanged("SelectedLine");
            }
        }

        /// <summary>
        /// Gets the selected branch ID.
        /// </summary>
        public PnIDKey SelectedBranchID
        {
            get
            {
                PnIdModelerContext context = PnIdModelerContext.getPnIdModelerContext();
                if (context == null)
                {
                    return null;
                }
                return context.SelectedBranchID;
            }
            set
            {
                PnIdModelerContext context = PnIdModelerContext.getPnIdModelerContext();
                if (context == null)
                {
                    return;
                }
                // Unlike the other setters this raises no change notification; ShowBranchList
                // raises StartPart, EndPart and PartsList itself after updating the key.
                context.SelectedBranchID = value;
            }
        }

        /// <summary>
        /// Gets the selected part.
        /// </summary>
        public PartInfoViewModel SelectedPart
        {
            get
            {
                PnIdModelerContext context = PnIdModelerContext.getPnIdModelerContext();
                if (context == null)
                {
                    return null;
                }
                return context.SelectedPart;
            }
            set
            {
                PnIdModelerContext context = PnIdModelerContext.getPnIdModelerContext();
                if (context == null)
                {
                    return;
                }
                context.SelectedPart = value;
                RaisePropertyChanged("SelectedPart");
            }
        }

        /// <summary>
        /// Gets the Start part.
        /// </summary>
        public PartInfoViewModel StartPart
        {
            get
            {
                PnIdModelerContext context = PnIdModelerContext.getPnIdModelerContext();
                if (context == null)
                {
                    return null;
                }
                // A new lookup runs on every read, so repeated uses within one method query the
                // context each time rather than reusing a held part.
                return context.getStartPart(SelectedBranchID);
            }
        }

        /// <summary>
        /// Gets the End part.
        /// </summary>
        public PartInfoViewModel EndPart
        {
            get
            {
                PnIdModelerContext context = PnIdModelerContext.getPnIdModelerContext();
                if (context == null)
                {
                    return null;
                }
                return context.getEndPart(SelectedBranchID);
            }
        }

        /// <summary>
        /// Gets the Parts list.
        /// </summary>
        public ObservableCollection<PartInfoViewModel> PartsList
        {
            get
            {
                PnIdModelerContext context = PnIdModelerContext.getPnIdModelerContext();
                if (context == null)
                {
                    return null;
                }

                // Looks up the cached inline rows for the current branch key; a non-null result is
                // returned as is.
                ObservableCollection<PartInfoViewModel> partInfoList = context.getInlinePartList(SelectedBranchID);
                if (partInfoList != null)
                {
                    return partInfoList;
                }
                try
                {
                    // On a cache miss the whole part-list cache for the selected project's region
                    // is built, and the list for a null key is returned.
                    context.createPartListCache(context.SelectedProject.Region);
                    return context.getInlinePartList(null);
                }
                catch (AggregateException)
                {
                    // A failed cache build is reported as an empty list, so bound views and the
                    // foreach loops in the command methods see no rows instead of an exception.
                    return new ObservableCollection<PartInfoViewModel>();
                }

            }
        }

        /// <summary>
        /// Gets the Parts list for exporting parts
        /// </summary>
        public ObservableCollection<PartInfoViewModelExporter> PartsListExporter
        {
            get
            {
                // A new collection is built on every read, ordered start part, inline parts, end
                // part; missing start or end parts are skipped. For example start S, inline P1 and
                // P2, no end part, yields wrappers for S, P1, P2.
                ObservableCollection<PartInfoViewModelExporter> partListExporter = new ObservableCollection<PartInfoViewModelExporter>();

                if (StartPart != null)
                {
                    partListExporter.Add(new PartInfoViewModelExporter(StartPart));
                }

                foreach (PartInfoViewModel part in PartsList)
                {
                    partListExporter.Add(new PartInfoViewModelExporter(part));
                }

                if (EndPart != null)
                {
                    partListExporter.Add(new PartInfoViewModelExporter(EndPart));
                }

                return partListExporter;
            }
        }
        #endregion // Public Properties

        #region Construction

        /// <summary>
        /// Initialize a new instance of the PartsListViewModel class.
        /// </summary>
        public PartsListViewModel()
        {
            // Each command passes its binding parameter straight to the method;
            // BranchListCommand's parameter is cast to PartInfoViewModel in ShowBranchList.
            this.PlacePartCommand = new RelayCommand(PlacePart);
            this.MapPartCommand = new RelayCommand(MapPart);
            this.ClearMapCommand = new RelayCommand(ClearMap);
            this.IgnorePartCommand = new RelayCommand(IgnorePart);
            this.ZoomToPartCommand = new RelayCommand(ZoomToPart);
            this.BranchListCommand = new RelayCommand(ShowBranchList);
            ClickType = PartsListClickType.PlacePart;
        }

        #endregion // Construction

        #region Commands Methods

        /// <summary>
        /// Place part method.
        /// </summary>
        /// <param name="obj">obj</param>
        private void PlacePart(object obj)
        {
            // During journal replay the button click events raised by MapPart, ClearMap and
            // IgnorePart are not raised, so the stored ClickType alone decides what a replayed row
            // click does.
            if (Autodesk.Revit.UI.BrowserUtility.IsJournalReplaying())
            {
                switch (ClickType)
                {
                    case PartsListClickType.ClearMapping:
                        // The mode is reset before dispatching so the next replayed click defaults
                        // to placing again.
                        ClickType = PartsListClickType.PlacePart;
                        ClearMap(obj);
                        return;
                    case PartsListClickType.IgnorePart:
                        ClickType = PartsListClickType.PlacePart;
                        IgnorePart(obj);
                        return;
                    case PartsListClickType.MapToExisting:
                        ClickType = PartsListClickType.PlacePart;
                        MapPart(obj);
                        return;
                    default:
                        break;
                }
            }
            else if (ClickType != PartsListClickType.ClearMapping)
            {
                // Outside replay every mode except ClearMapping falls back to PlacePart; a
                // ClearMapping mode is left in place.
                ClickType = PartsListClickType.PlacePart;
            }

            if (obj == null)
            {
                return;
            }

            // Row ids are matched as strings with String.CompareTo, a culture-sensitive comparison
            // where zero means equal.
            String id = obj.ToString();

            if (StartPart != null && id.CompareTo(StartPart.PartId.ToString()) == 0)
            {
                // A start or end row that stands for a pipe line opens that line's branch instead
                // of placing anything.
                if (StartPart.RowType == PartRowType.PipeLines)
                {
                    ShowBranchList(StartPart);
                }
                else
                {
                    PlacePartFromRow(StartPart);
                }

                return;
            }

            if (EndPart != null && id.CompareTo(EndPart.PartId.ToString()) == 0)
            {
                if (EndPart.RowType == PartRowType.PipeLines)
                {
                    ShowBranchList(EndPart);
                }
                else
                {
                    PlacePartFromRow(EndPart);
                }

                return;
            }

            foreach (PartInfoViewModel partInfoVM in PartsList)
            {
                if (id.CompareTo(partInfoVM.PartId.ToString()) == 0)
                {
                    // Inline rows pass their own Index to the host; start and end rows use the
                    // default index 0.
                    PlacePartFromRow(partInfoVM, partInfoVM.Index);
                    return;
                }
            }
        }

        /// <summary>
        /// Place instance of part from scratch
        /// </summary>
        /// <param name="partInfoVM">part rows</param>
        /// <param name="iIndex">index</param>
        private void PlacePartFromRow(PartInfoViewModel partInfoVM, int iIndex = 0, bool bUpdateViewer = true)
        {
            // ShowDrawing may switch the viewer to the drawing holding the part; the handle-driven
            // path passes false so the viewer is not changed.
            if (bUpdateViewer)
                ShowDrawing(partInfoVM);
            // A row that is not yet mapped goes to the host's IgnorePart with false instead of
            // PlacePart; mapped rows are placed at the given index.
            if (partInfoVM.MappingStatus == PartStatus.NotMapped)//If it is Newlyadded part
            {
                ClientApp.HostApp.IgnorePart(partInfoVM, false);
            }
            else// Place the mapped part
            {
                ClientApp.HostApp.PlacePart(partInfoVM, iIndex);
            }
        }

        public void PlacePartFromHandle(string dwgHandle)
        {
            // Same lookup order as PlacePart: start, end, then the inline list; the first match is placed.
            if (StartPart != null && PlacePartFromHandleAndRow(dwgHandle, StartPart))
                return;
            if (EndPart != null && PlacePartFromHandleAndRow(dwgHandle, EndPart))
                return;
            foreach (PartInfoViewModel partInfoVM in PartsList)
            {
                if (PlacePartFromHandleAndRow(dwgHandle, partInfoVM))
                    return;
            }
        }

        private bool PlacePartFromHandleAndRow(String dwgHandle, PartInfoViewModel piVM)
        {
            // Only rows whose runtime type is exactly PnIdLine or PnIdPart are read; for those,
            // the first entity link's handle is compared with the given handle.
            Row row = piVM.PartRow as Row;
            EntityLink eLink = null;
            if (row.GetType() == typeof(PnIdLine))
            {
                PnIdLine line = row as PnIdLine;
                eLink = line.EntityLinks.ElementAt<EntityLink>(0);
            }
            else if (row.GetType() == typeof(PnIdPart))
            {
                PnIdPart part = row as PnIdPart;
                eLink = part.EntityLinks.ElementAt<EntityLink>(0);
            }

            if (dwgHandle.CompareTo(eLink.Handle) == 0)
            {
                // A match is placed without updating the viewer, and true stops the caller's
                // search at the first matching row.
                PlacePartFromRow(piVM, piVM.Index, false);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Map to existing method,place the existing part.
        /// </summary>
        /// <param name="obj">obj</param>
        private void MapPart(object obj)
        {
            if (!Autodesk.Revit.UI.BrowserUtility.IsJournalReplaying())
            {
                // Outside replay, raising click events on the map button and then on
                // SelectedButton drives the same UI handlers a real click would; during replay
                // these are skipped.
                ESW_PartsList.ThisControl.Button_MapToExisting.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                ESW_PartsList.SelectedButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            }

            if (obj == null)
            {
                return;
            }

            // Lookup order is start part, end part, then inline rows; the first id match is mapped
            // and the search ends.
            if (StartPart != null && obj.ToString().CompareTo(StartPart.PartId.ToString()) == 0)
            {
                ClientApp.HostApp.MapPart(StartPart);
                return;
            }

            if (EndPart != null && obj.ToString().CompareTo(EndPart.PartId.ToString()) == 0)
            {
                ClientApp.HostApp.MapPart(EndPart);
                return;
            }

            foreach (PartInfoViewModel partInfoVM in PartsList)
            {
                if (obj.ToString().CompareTo(partInfoVM.PartId.ToString()) == 0)
                {
                    ClientApp.HostApp.MapPart(partInfoVM);
                    return;
                }
            }
        }

        /// <summary>
        /// Clear mapping method.
        /// </summary>
        /// <param name="obj">obj</param>
        private void ClearMap(object obj)
        {
            if (!Autodesk.Revit.UI.BrowserUtility.IsJournalReplaying())
            {
                // Raises the clear-mapping button's click and then SelectedButton's click outside
                // replay, as MapPart does for its own button.
                ESW_PartsList.ThisControl.Button_ClearMapping.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                ESW_PartsList.SelectedButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            }

            if (obj == null)
            {
                return;
            }
            
	        // A matched row has its mapping cleared by the host; an id with no match does nothing.
	        if (StartPart != null && obj.ToString().CompareTo(StartPart.PartId.ToString()) == 0)
            {
                ClientApp.HostApp.ClearMap(StartPart);
                return;
            }

            if (EndPart != null && obj.ToString().CompareTo(EndPart.PartId.ToString()) == 0)
            {
                ClientApp.HostApp.ClearMap(EndPart);
                return;
            }

            foreach (PartInfoViewModel partInfoVM in PartsList)
            {
                if (obj.ToString().CompareTo(partInfoVM.PartId.ToString()) == 0)
                {
                    ClientApp.HostApp.ClearMap(partInfoVM);
                    return;
                }
            }
        }

        /// <summary>
        /// Ignore part method.
        /// </summary>
        /// <param name="obj">obj</param>
        private void IgnorePart(object obj)
        {
            if (!Autodesk.Revit.UI.BrowserUtility.IsJournalReplaying())
            {
                // Raises the ignore button's click and then SelectedButton's click outside replay,
                // as MapPart does for its own button.
                ESW_PartsList.ThisControl.Button_IgnorePart.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                ESW_PartsList.SelectedButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            }

            if (obj == null)
            {
                return;
            }

            if (StartPart != null && obj.ToString().CompareTo(StartPart.PartId.ToString()) == 0)
            {
                // True is passed here, unlike PlacePartFromRow, which calls the same host method
                // with false for unmapped rows.
                ClientApp.HostApp.IgnorePart(StartPart, true);
                return;
            }

            if (EndPart != null && obj.ToString().CompareTo(EndPart.PartId.ToString()) == 0)
            {
                ClientApp.HostApp.IgnorePart(EndPart, true);
                return;
            }
            foreach (PartInfoViewModel part in PartsList)
            {
                if (obj.ToString().CompareTo(part.PartId.ToString()) == 0)
                {
                    ClientApp.HostApp.IgnorePart(part, true);
                    return;
                }
            }
        }

        /// <summary>
        /// Zoom To part method.
        /// </summary>
        /// <param name="obj">obj</param>
        private void ZoomToPart(object obj)
        {
            // A null id does nothing; otherwise the same start, end, inline search order picks the
            // row to select in the viewer.
            if (obj == null)
            {
                return;
            }

            String id = obj.ToString();

            if (StartPart != null && id.CompareTo(StartPart.PartId.ToString()) == 0)
            {
                ZoomAndSelectPart(StartPart, true);
                return;
            }

            if (EndPart != null && id.CompareTo(EndPart.PartId.ToString()) == 0)
            {
                ZoomAndSelectPart(EndPart, true);
                return;
            }

            foreach (PartInfoViewModel partInfoVM in PartsList)
            {
                if (id.CompareTo(partInfoVM.PartId.ToString()) == 0)
                {
                    ZoomAndSelectPart(partInfoVM, true);
                    return;
                }
            }
        }

        /// <summary>
        /// Show branch list method.
        /// </summary>
        /// <param name="obj">obj</param>
        private void ShowBranchList(object obj)
        {
            // The parameter must be a PartInfoViewModel; a null one returns without any change.
            PartInfoViewModel piVM = (PartInfoViewModel)obj;
            if (null == piVM)
            {
                return;
            }
            PnIdModelerContext context = PnIdModelerContext.getPnIdModelerContext();
            if (context == null)
            {
                return;
            }

            // The branch key for the clicked row comes from the context and becomes the new
            // selection before the line check reads it.
            SelectedBranchID = context.getBranchKeyByPartInfo(piVM);
            //If the current selected line and the new line is different change the currentline in the context.
            if (SelectedBranchID.LineId != SelectedLine.LineId)
            {
                // The lines list is keyed by the project id and the branch's drawing id; if that
                // list is missing the method returns before raising any notifications.
                PnIDKey newPnIDKey = new PnIDKey(SelectedProject.Id, SelectedBranchID.DrawingId);
                ObservableCollection<LineInfoViewModel> linesInfoList = context.getLineInfoList(newPnIDKey);
                if (linesInfoList == null)
                    return;
                foreach (LineInfoViewModel line in linesInfoList)
                {
                    if (line.LineId == SelectedBranchID.LineId)
                    {
                        SelectedLine = line;
                        break;
                    }
                }
            }

            // These properties are all computed from the context, so they are raised by name for
            // the view to re-read them against the new branch.
            RaisePropertyChanged("StartPart");
            RaisePropertyChanged("EndPart");
            RaisePropertyChanged("PartsList");
            RaisePropertyChanged("LineProgressByAngle");
            RaisePropertyChanged("LineTag");
        }

        #endregion // Command Methods

        public static string getPartHandler(PartInfoViewModel piVM)
        {
            // Returns the first entity link's handle for a line or part row, or null when the row
            // has no entity links or its runtime type is neither PnIdLine nor PnIdPart exactly.
            Row row = piVM.PartRow as Row;
            EntityLink eLink = null;
            if (row.GetType() == typeof(PnIdLine))
            {
                PnIdLine line = row as PnIdLine;
                if (line == null || line.EntityLinks == null || line.EntityLinks.Count < 1)
                    return null;
                eLink = line.EntityLinks.ElementAt<EntityLink>(0);

            }
            else if (row.GetType() == typeof(PnIdPart))
            {
                PnIdPart part = row as PnIdPart;
                if (part == null || part.EntityLinks == null || part.EntityLinks.Count < 1)
                    return null;
                eLink = part.EntityLinks.ElementAt<EntityLink>(0);
            }

            return eLink != null ? eLink.Handle : null;
        }

        public string getLineGroupHandlers()
        {
            // Builds a JSON-style array of quoted handles for the inline rows whose
            // IsDiffLineGroup is false. For handles A1 and B2 the loop gives "A1","B2", and the
            // trailing comma is trimmed.
            string arrayHandlers = "";
            List<PartInfoViewModel> allParts = new List<PartInfoViewModel>();
            allParts.AddRange(PartsList.Where(p => p.IsDiffLineGroup == false));

            foreach (PartInfoViewModel p in allParts)
            {
                string? handler = getPartHandler(p);
                if (handler != null)
                    arrayHandlers += "\"" + handler + "\"" + ",";
            }

            // With no handles the result stays the empty string rather than an empty pair of
            // brackets; ViewerPanelViewModel passes the result to zoomToNode.
            arrayHandlers = arrayHandlers.TrimEnd(',');
            if (!string.IsNullOrEmpty(arrayHandlers))
                arrayHandlers = "[" + arrayHandlers + "]";
            return arrayHandlers;
        }

        /// <summary>
        /// zoom and select part
        /// </summary>
        /// <param name="piVM">part rows</param>
        private void ZoomAndSelectPart(PartInfoViewModel piVM, bool select)
        {
 
            // Rows with no handle are skipped silently; despite the name, this only selects the
            // node in the viewer and only when select is true.
            String partHandler=getPartHandler(piVM);
            if (partHandler== null)
                return;

            if (select)
                JavaScriptInteractor.selectNode(partHandler);
        }

        /// <summary>
        /// show the drawing of the selected part member
        /// </summary>
        /// <param name="piVM"></param>
        private void ShowDrawing(PartInfoViewModel piVM)
        {
            // Rows without entity links leave the viewer alone; the first link's drawing id picks
            // the drawing.
            if (piVM.PartRow.EntityLinks.Count > 0)
            {
                // Runs only when the modeler's current page is the viewer panel; every
                // DrawingSelectionViewModel page is searched for the matching drawing.
                ViewerPanelViewModel vp = ClientApp.ModelerViewModel.CurrentPage as ViewerPanelViewModel;
                if (vp != null)
                {
                    foreach (ModelingViewModel m in ClientApp.ModelerViewModel.Pages)
                    {
                        DrawingSelectionViewModel ds = m as DrawingSelectionViewModel;
                        if (ds != null)
                        {
                            foreach (DrawingInfoViewModel d in ds.DrawingsList)
                            {
                                if (d.DrawingId == piVM.PartRow.EntityLinks.ElementAt<EntityLink>(0).DrawingId)
                                {
                                    // The viewer is switched only when the matching drawing's URN
                                    // differs from the one the interactor already has; the inner
                                    // loop breaks only after a switch.
                                    if (d.ViewerURN != this.JavaScriptInteractor.NewUrn)
                                    {
                                        string sValue =getLineGroupHandlers();
                                        // The new drawing is loaded together with the current line
                                        // group's handles, then the panel's DisplayedDrawing is
                                        // updated to match.
                                        this.JavaScriptInteractor.changeDrawing(d.ViewerURN, sValue);
                                        vp.DisplayedDrawing = d;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        #region Navigation
        /// <summary>
        /// Moves to the next screen
        /// </summary>
        public override void MoveToNextScreen(object obj)
        {

        }

        /// <summary>
        /// Moves to the home screen
        /// </summary>
        public override void MoveToHomeScreen(object obj)
        {
            // Clearing the branch key makes StartPart, EndPart and PartsList resolve against a
            // null key; the raised name is a navigation signal, not a real property.
            SelectedBranchID = null;
            this.RaisePropertyChanged("MoveToHomeScreen");
        }

        /// <summary>
        /// Moves to the lines screen
        /// </summary>
        public override void MoveToLinesScreen(object obj)
        {
            // ViewerPanelViewModel listens for this name and switches its current panel back to
            // the line selection panel.
            SelectedBranchID = null;
            this.RaisePropertyChanged("MoveToLinesScreen");
        }
        #endregion
        /// <summary>
        /// Invalidates the view.
        /// </summary>
        public override void InvalidateView()
        {
            // Each row refreshes itself; a null PartsList returns early, so LineProgressByAngle is
            // then not raised.
            if (StartPart != null)
            {
                StartPart.InvalidateView();
            }

            if (EndPart != null)
            {
                EndPart.InvalidateView();
            }

            if (PartsList == null)
            {
                return;
            }

            foreach (PartInfoViewModel part in PartsList)
            {
                part.InvalidateView();
            }

            RaisePropertyChanged("LineProgressByAngle");
        }
        public int LineProgressByAngle
        {
            // Reports the selected line's angle progress, or 0 when no line is selected.
            get
            {
                if (SelectedLine != null)
                    return SelectedLine.ProgressByAngle;
                return 0;
            }
        }
    }
}
