namespace Autodesk.Revit.CloudWorksharing.UI.ExportViewSelector
{
    using Autodesk.Revit.Addin.ExportViewSelector;
    using Autodesk.Revit.CloudWorksharing.UI.ExportViewSelector.Dialog;
    using Autodesk.Revit.CloudWorksharing.UI.Properties;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Threading;
    using UIApplication = Autodesk.Revit.UI.UIApplication;

    /// <summary>
    /// Interaction logic for ExportViewSelectorDlg.xaml
    /// </summary>
    public partial class ExportViewSelectorDlg
    {
        #region P/Invoke_remove_resize
        private static readonly int GWL_STYLE = -16;
        private static readonly int WS_MAXIMIZEBOX = 0x00010000;
        private static readonly int WS_MINIMIZEBOX = 0x00020000;
        private static readonly int SWP_NOMOVE = 0x02;
        private static readonly int SWP_NOSIZE = 0x01;
        private static readonly int SWP_NOZORDER = 0x04;
        private static readonly int SWP_FRAMECHANGED = 0x0020;

        /// <summary>
        /// Retrieves information about the specified window.
        /// The function also retrieves the value at a specified offset into the extra window memory.
        /// </summary>
        /// <param name="hWnd">A handle to the window.</param>
        /// <param name="nIndex">The zero-based offset to the value to be retrieved.</param>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        /// <summary>
        /// Changes an attribute of the specified window.
        /// The function also sets a value at the specified offset in the extra window memory.
        /// </summary>
        /// <param name="hWnd">A handle to the window.</param>
        /// <param name="nIndex">The zero based offset to the value to be set.</param>
        /// <param name="dwNewLong">The replacement value.</param>
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Changes the size, position and Z order of a child, Pop-up or top-level window.
        /// These windows are ordered according to their appearance on the screen.
        /// The topmost window receives the highest Z order and is the first window in
        /// the Z order.
        /// </summary>
        /// <param name="hWnd">[in] A handle to the window.</param>
        /// <param name="hWndInsertAfter">[in, optional] A handle to the window to precede
        /// the positioned window in the Z order. This parameter must be a window handle or one
        /// of these values:
        /// <para>HWND_BOTTOM: Places the window at the bottom of the Z order.
        /// If the hWnd parameter identifies a topmost window, the window loses its topmost
        /// status and is placed at the bottom of all other windows.</para>
        /// <para>HWND_NOTOPMOST: Places the window above all non-topmost windows (after
        /// all topmost windows). This flag has no effect if the window is already a
        /// non-topmost window.</para>
        /// <para>HWND_TOP: Places the window at the top of the Z order.</para>
        /// <para>HWND_TOPMOST: Places the window above all non-topmost windows. The window
        /// maintains its topmost position even when it is deactivated.</para></param>
        /// <param name="X">[in] The new position of the left side of the window, in client coordinates.</param>
        /// <param name="Y">[in] The new position of the top of the window, in client coordinates.</param>
        /// <param name="cx">[in] The new width of the window, in pixels.</param>
        /// <param name="cy">[in] The new height of the window, in pixels.</param>
        /// <param name="uFlags">[in] The window sizing and positioning flags. This parameter
        /// can be a combination of the following values:
        /// <para>SWP_NOZORDER - Retains the current Z order (ignores the hWndInsertAfter parameter).</para>
        /// <para>SWP_NOSIZE - Retains the current size (ignores the cx and cy parameters).</para>
        /// </param>
        /// <returns>If the function succeeds, the return value is true. If the function fails,
        ///  the return value is false.</returns>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter,
            int X, int Y, int cx, int cy, int uFlags);

        // When the window source initialized, remove the resize function by dynamically change its style.
        /// <summary>
        /// OnSourceInitialized, change our dialog window's style to remove the resize function.
        /// </summary>
        /// <param name="e">Event argument.</param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // Be careful, the following code only remove the resizer of the dlg box
            // However, we can still resize the whole dlg box by draging the left or right boundary of the dlg box.

            base.OnSourceInitialized(e);

            // The window handle exists from OnSourceInitialized onward, so the style can be
            // changed here before the window is first shown.
            WindowInteropHelper helper = new WindowInteropHelper(this);
            IntPtr hWnd = helper.Handle;

            // Only the maximize and minimize box bits are cleared. All other style bits are
            // written back unchanged.
            int windowStyle = GetWindowLong(hWnd, GWL_STYLE);
            windowStyle &= ~(WS_MAXIMIZEBOX | WS_MINIMIZEBOX);
            SetWindowLong(hWnd, GWL_STYLE, windowStyle);

            // Update the non-client area.
            SetWindowPos(hWnd, IntPtr.Zero, 0, 0, 0, 0,
                         SWP_FRAMECHANGED | SWP_NOMOVE | SWP_NOSIZE | SWP_NOZORDER);
        }
        #endregion

        #region Private_Data_Member
        /// <summary>
        /// This holds every set that existed when the dialog opened, including ones deleted later,
        /// so IsDirty can still see their IsDeleted flag.
        /// </summary>
        private readonly IList<ExportViewSetData> mInitialExportViewSetDataList;

        // sort column
        private GridViewColumnHeader mLastHeaderClicked = null;

        // Select Sets column
        private GridViewColumnHeader mSelectSetsLastHeaderClicked = null;

        // Used to hook this window to the main application window.
        private WindowInteropHelper mWindowHelper;
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="doc">the doc.</param>
        /// <param name="initalData">the current data.</param>
        public ExportViewSelectorDlg(
            Document doc,
            ExportViewSelectorDlgInitialData initalData)
        {
            this.InitializeComponent();

            // This must run before Initialize, which fills the set list from this field.
            mInitialExportViewSetDataList = GetInitialExportViewSetDataList(doc,
                initalData != null ? initalData.IncludedViewSheetSetIds : new List<ElementId>());

            Initialize(doc, initalData);
        }

        /// <summary>
        /// Both lists start ascending. These fields track the last sort direction per list for
        /// header toggling.
        /// </summary>
        private ListSortDirection mLastDirection = ListSortDirection.Ascending;
        private const string ViewsDefaultSortByPropertyName = "ViewName";

        private ListSortDirection mSelectSetsLastDirection = ListSortDirection.Ascending;
        private const string ViewSetsDefaultSortByPropertyName = "ViewSheetSetName";

        // This event gets subscribed to by the calling class and is invoked when then SAVE button
        // is clicked.
        public event EventHandler<ExportViewSelectorSaveEventArgs> Save;

        /// <summary>
        /// Get the selected view sheet set name if any.
        /// </summary>
        public string SelectedViewSheetSetName { get; private set; }

        /// <summary>
        /// Indicates whether the current dialog is full of unsaved data.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                // Deleted sets are already removed from the list, so deletions are detected
                // through the initial list, whose entries are marked by Delete.
                return this.mListViewSelectSets.Items.OfType<ExportViewSetData>().Any(e => e.GetIsModified() || e.IsNew)
                    || this.mInitialExportViewSetDataList.Any(e => e.IsDeleted);
            }
        }

        /// <summary>
        /// Gets the view sheet set data currently listed in the dialog.
        /// </summary>
        public IList<ExportViewSetData> GetExportViewSetDataList()
        {
            return this.mListViewSelectSets.Items.OfType<ExportViewSetData>().ToArray();
        }

        /// <summary>
        /// Initialize stuff.
        /// </summary>
        /// <param name="doc">the doc.</param>
        /// <param name="initialData">the initial data, can be null.</param>
        private void Initialize(
            Document doc,
            ExportViewSelectorDlgInitialData initialData)
        {
            // hook this window with the main window
            this.mWindowHelper = new WindowInteropHelper(this);
            // The dialog is owned by the main application window, so it stays on top of that
            // window and centres on it.
            UIApplication uiapp = new UIApplication(doc.Application);
            this.mWindowHelper.Owner = uiapp.MainWindowHandle;

            // store arguments
            this.Document = doc;

            // With no initial data, a placeholder with no default name and no views is used, so
            // later code can read InitialData without null checks.
            if (initialData == null)
            {
                initialData = ExportViewSelectorDlgInitialData.CreateWithNewSet(
                    null, new List<View>(), null);
            }
            this.InitialData = initialData;

            // initialize something
            this.ViewIconMap = new Dictionary<ViewType, string>();
            this.ViewListItemDataMap = new Dictionary<View, ExportViewListItemData>();
            this.LastClickedView = null;
            this.LastShownView = null;

            // Retrieve the printable views.
            this.PrintableViews = this.GetPrintableViews();

            // The search list must exist before the first RefreshContents, which clears and
            // refills it.
            this.VisibleExportViewListItemDataList = new List<ExportViewListItemData>();

            // Populate the view sheet data.
            this.InitializeSetListView(this.mInitialExportViewSetDataList);

            // subscribe to the main application to receive any notifications when the dialog is closed
            this.Closed += this.ExportViewSelectorDlg_Closed;

            // set icon map
            this.FillViewIconMap();
        }

        /// <summary>
        /// Populates the ListView Sets with data from the current document.
        /// </summary>
        private void InitializeSetListView(IList<ExportViewSetData> dataCollection)
        {
            foreach (ExportViewSetData sheetSet in dataCollection)
            {
                this.mListViewSelectSets.Items.Add(sheetSet);
            }

            // Both the selected value and the displayed text use the set name property, the same
            // property used for sorting.
            this.mListViewSelectSets.SelectedValuePath = ViewSetsDefaultSortByPropertyName;
            this.mListViewSelectSets.DisplayMemberPath = ViewSetsDefaultSortByPropertyName;

            // Sort by the view sheet set name.
            this.Sort(ViewSetsDefaultSortByPropertyName, ViewSetsDefaultSortByPropertyName, this.mSelectSetsLastDirection,
                this.mListViewSelectSets.Items);
        }

        /// <summary>
        /// Called when the checkbox status is changed, update the state of included views.
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event args.</param>
        /// </summary>
        private void OnCheckBoxStatusChanged(object sender, RoutedEventArgs e)
        {
            CheckBox chekcBox = sender as CheckBox;
            if (chekcBox == null)
                return;

            // The checkbox Tag is bound to the row's View, which is the view added to or removed
            // from the set.
            View tag = chekcBox.Tag as View;
            if (tag == null)
                return;

            ExportViewSetData selectedItem = this.mListViewSelectSets.SelectedItem as ExportViewSetData;
            if (selectedItem == null)
                return;

            // The click changes only the selected set. The other sets are untouched.
            if (chekcBox.IsChecked == true)
            {
                selectedItem.AddView(tag);
            }
            else
            {
                selectedItem.RemoveView(tag);
            }
        }

        /// <summary>
        /// Update/Refresh the view check state when view sheet set selection is changed.
        /// </summary>
        private void UpdateViewsState()
        {
            ExportViewSetData viewSheetSetData = (ExportViewSetData)this.mListViewSelectSets.SelectedItem;
            // Every row's check state is reset from the selected set. With no selected set, all
            // rows end up unchecked.
            foreach (ExportViewListItemData item in this.mListViewOption.Items)
            {
                if ((viewSheetSetData != null) && viewSheetSetData.Contains(item.View))
                {
                    item.Included = true;
                }
                else
                {
                    item.Included = false;
                }
            }
            // The set highlight is moved on every set change, including to null when nothing is
            // selected.
            this.SetActiveExportViewSetDataListItem(viewSheetSetData);

            // Sets flagged Included open on the in-set filter. Other sets keep the current filter
            // and are only refreshed.
            if ((viewSheetSetData != null) && (viewSheetSetData.Included))
            {
                // When the filter actually changes, the combo box handler already refreshes the
                // list. Refreshing again is only needed when the index was already set to this
                // filter.
                if (!this.SelectFilter(ViewFilter.AllViewsAndSheetsInSet))
                {
                    this.RefreshContents();
                }
            }
            else
            {
                this.RefreshContents();
            }
        }

        /// <summary>
        /// Retrieve the initial data.
        /// </summary>
        /// <param name="doc">The document.</param>
        /// <param name="includedViewSheetSetIds">Include view sheet set ids.</param>
        /// <returns>The view sheet set data list.</returns>
        private static IList<ExportViewSetData> GetInitialExportViewSetDataList(Document doc, IList<ElementId> includedViewSheetSetIds)
        {
            List<ExportViewSetData> dataList = new List<ExportViewSetData>();
            var viewSheetSetList = ExportViewUtility.GetViewSheetSetList(doc);
            foreach (ViewSheetSet item in viewSheetSetList)
            {
                // A set counts as included when its element id is among the ids the caller passed
                // in. With no initial data this list is empty, so no set is included.
                ExportViewSetData wrap = new ExportViewSetData(item,
                    includedViewSheetSetIds.Any(sheetSetId => sheetSetId == item.Id));
                dataList.Add(wrap);
            }
            return dataList;
        }

        /// <summary>
        /// Represents the covered initial info for the exporting dialog.
        /// </summary>
        private ExportViewSelectorDlgInitialData InitialData { get; set; }

        /// <summary>
        /// Last clicked view, this is the current selected view to display.
        /// </summary>
        private View LastClickedView { get; set; }

        /// <summary>
        /// Last presented view.
        /// </summary>
        private View LastShownView { get; set; }

        /// <summary>
        /// Get the printable views from the document.
        /// </summary>
        /// <returns>The printable views.</returns>
        private List<View> GetPrintableViews()
        {
            Document doc = this.Document;
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            FilteredElementIterator it = collector.OfClass(typeof(View)).GetElementIterator();
            // Only views that can be printed are listed, and they are kept in collector order
            // until sorted.
            List<View> views = new List<View>();
            while (it.MoveNext())
            {
                View view = (it.Current) as View;
                if ((view != null) && view.CanBePrinted)
                {
                    views.Add(view);
                }
            }
            return views;
        }

        /// <summary>
        /// Get the icon file path using view type.
        /// </summary>
        private void FillViewIconMap()
        {
            // A null entry hides every view of that type from the list. A path entry is a pack URI
            // to an embedded icon.
            this.ViewIconMap[ViewType.Undefined] = null;
            this.ViewIconMap[ViewType.FloorPlan] = this.ProduceIconUri("plan_view_create.ico");
            this.ViewIconMap[ViewType.CeilingPlan] = this.ProduceIconUri("ceiling_plan_view_create.ico");
            this.ViewIconMap[ViewType.Elevation] = this.ProduceIconUri("view_elevation_create.ico");
            this.ViewIconMap[ViewType.ThreeD] = this.ProduceIconUri("view_3d_orthographic_create.ico");
            this.ViewIconMap[ViewType.Schedule] = null;
            this.ViewIconMap[ViewType.DrawingSheet] = this.ProduceIconUri("sheet.ico");
            this.ViewIconMap[ViewType.ProjectBrowser] = null;
            this.ViewIconMap[ViewType.Report] = null;
            this.ViewIconMap[ViewType.DraftingView] = this.ProduceIconUri("view_2d_drafting_create.ico");
            this.ViewIconMap[ViewType.Legend] = null;
            this.ViewIconMap[ViewType.SystemBrowser] = null;
            this.ViewIconMap[ViewType.EngineeringPlan] = this.ProduceIconUri("structural_plan_view_create.ico");
            this.ViewIconMap[ViewType.AreaPlan] = this.ProduceIconUri("area_scheme_create.ico");
            this.ViewIconMap[ViewType.Section] = this.ProduceIconUri("view_section_create.ico");
            this.ViewIconMap[ViewType.Detail] = this.ProduceIconUri("view_2d_callout_create.ico");
            this.ViewIconMap[ViewType.CostReport] = null;
            this.ViewIconMap[ViewType.LoadsReport] = null;
            this.ViewIconMap[ViewType.PresureLossReport] = null;
            this.ViewIconMap[ViewType.ColumnSchedule] = null;
            this.ViewIconMap[ViewType.PanelSchedule] = null;
            this.ViewIconMap[ViewType.Walkthrough] = null;
            this.ViewIconMap[ViewType.Rendering] = null;
            this.ViewIconMap[ViewType.Internal] = null;
        }

        /// <summary>
        /// Make the type string into icon uri.
        /// </summary>
        /// <param name="iconName">The icon name.</param>
        /// <returns>The icon path.</returns>
        private string ProduceIconUri(string iconName)
        {
            string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
            return "pack://application:,,,/" + assemblyName + ";component/Resources/Icons/" + iconName;
        }

        /// <summary>
        /// Check if the given view is 3D view.
        /// </summary>
        /// <param name="view">The given view.</param>
        /// <returns>True if the given view is a 3D view.</returns>
        private bool Is3DView(View view)
        {
            return (view != null) && (view is View3D);
        }

        /// <summary>
        /// Check if the given view is a sheet.
        /// </summary>
        /// <param name="view">The given view.</param>
        /// <returns>True if the given view is a sheet.</returns>
        private bool IsSheet(View view)
        {
            return (view != null) && (view is ViewSheet);
        }

        /// <summary>
        /// Select the given filter in the category combo box.
        /// </summary>
        /// <returns>True if the selected filter changed.</returns>
        private bool SelectFilter(ViewFilter filter)
        {
            // The combo box items must stay in the same order as the ViewFilter members, because
            // the enum value is used directly as the item index.
            int oldIndex = this.mComboBoxCategory.SelectedIndex;

            // The index 7 indicates "AllViewsAndSheetsInModel", and should be used as default value
            // if given index is out-of-range
            const int defaultIndex = (int)ViewFilter.AllViewsAndSheetsInModel;
            int newIndex = (int)filter;
            // Any value outside 0 to 7 falls back to AllViewsAndSheetsInModel, which must remain
            // the last enum member for this range check to hold.
            if (newIndex < 0 || newIndex > defaultIndex)
            {
                System.Diagnostics.Debug.Assert(false, "More filters are supported without default index updated." +
                                                "Check the ViewFilter enumeration definition. Use default value instead.");
                newIndex = defaultIndex;
            }

            // Changing SelectedIndex raises the combo box SelectionChanged event, which refreshes
            // the list. Setting the same index raises nothing, hence the returned flag.
            this.mComboBoxCategory.SelectedIndex = newIndex;
            // False means no refresh was triggered, so callers that need fresh contents must call
            // RefreshContents themselves.
            return oldIndex != newIndex;
        }

        /// <summary>
        /// Store the visible data which is used for search.
        /// </summary>
        private List<ExportViewListItemData> VisibleExportViewListItemDataList { get; set; }

        /// <summary>
        /// Refresh the contents on the listview.
        /// </summary>
        private void RefreshContents()
        {
            // The combo box index is matched against ViewFilter values, so both must keep the same
            // order.
            int categoryIndex = this.mComboBoxCategory.SelectedIndex;
            int itemsCount = this.mListViewOption.Items.Count;

            ExportViewSetData exportViewSetData = (ExportViewSetData)this.mListViewSelectSets.SelectedItem;
            // With no selected set nothing is refreshed, and the previous visibility and search
            // list stay as they were.
            if (exportViewSetData == null)
            {
                return;
            }

            View view = null;

            // The search list is rebuilt from scratch, so it always reflects the current filter
            // only.
            this.ClearSearchDatabase();

            for (int i = 0; i < itemsCount; i++)
            {
                ExportViewListItemData viewItem = this.mListViewOption.Items[i] as ExportViewListItemData;
                if ((viewItem == null) || (viewItem.View == null))
                {
                    continue;
                }

                view = viewItem.View;
                bool visibility = false;
                switch (categoryIndex)
                {
                    case (int)ViewFilter.ThreeDViewsInSet:
                        visibility = this.Is3DView(view) && exportViewSetData.Contains(view);
                        break;
                    case (int)ViewFilter.ViewsInSet:
                        visibility = !this.IsSheet(view) && exportViewSetData.Contains(view);
                        break;
                    case (int)ViewFilter.SheetsInSet:
                        visibility = this.IsSheet(view) && exportViewSetData.Contains(view);
                        break;
                    case (int)ViewFilter.AllViewsAndSheetsInSet:
                        visibility = exportViewSetData.Contains(view);
                        break;
                    case (int)ViewFilter.ThreeDViewsInModel:
                        visibility = this.Is3DView(view);
                        break;
                    case (int)ViewFilter.ViewsInModel:
                        visibility = !this.IsSheet(view);
                        break;
                    case (int)ViewFilter.SheetsInModel:
                        visibility = this.IsSheet(view);
                        break;
                    case (int)ViewFilter.AllViewsAndSheetsInModel:
                        visibility = true;
                        break;
                    default:
                        visibility = true;
                        break;
                }

                // Visible drives the row container's Visibility through the item style, so
                // filtered rows are collapsed rather than removed.
                viewItem.Visible = visibility;

                if (viewItem.Visible)
                {
                    this.VisibleExportViewListItemDataList.Add(viewItem);
                }
            }

            // Scrolling to the top keeps a shorter filtered list from being left scrolled past its
            // end.
            this.mScrollBar.ScrollToHome();
            this.mScrollBar.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            this.mScrollBar.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;

            // The search runs last, so it narrows the freshly filtered list.
            this.SearchKeyWords();
        }

        /// <summary>
        /// Make the preview ui not working, the ui level.
        /// called when no preview.
        /// </summary>
        private void TurnOffPreviewUI()
        {
            this.SetPreviewHintText(Properties.Resources.STR_Label_NoPreview);
            this.mWindowsFormsHost.Visibility = Visibility.Hidden;
            this.mLabelNoPreviewHint.Visibility = Visibility.Visible;
            this.mImageNoPreview.Visibility = Visibility.Visible;
            this.mRectangleNoPreview.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Make the preview UI working.
        /// called when preview the view.
        /// </summary>
        /// <param name="view">The view.</param>
        private void TurnOnPreviewUI(View view)
        {
            this.SetPreviewHintText(string.Format(Properties.Resources.STR_Label_PreviewTemplate, view.Title));
            this.mWindowsFormsHost.Visibility = Visibility.Visible;
            this.mLabelNoPreviewHint.Visibility = Visibility.Hidden;
            this.mImageNoPreview.Visibility = Visibility.Hidden;
            this.mRectangleNoPreview.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Update the view preview content based on the given view.
        /// </summary>
        /// <param name="view">The view.</param>
        private void UpdatePreviewContent(View view)
        {
            // A null view tears down any preview and shows the no-preview state, leaving
            // CurrentView null.
            if (view == null)
            {
                this.DisposePreviewControl();
                this.TurnOffPreviewUI();

                this.CurrentView = view;
                return;
            }

            bool shouldUpdate = false;
            // The same view is rebuilt when it became current while the preview was off, and so
            // was never shown. TurnOnPreview relies on this, because it passes LastClickedView,
            // which already equals CurrentView.
            if ((view == this.CurrentView) && (this.LastShownView != this.CurrentView))
            {
                shouldUpdate = true;
            }

            // CurrentView is updated even when the preview panel is hidden, so a later
            // TurnOnPreview can detect through shouldUpdate that this view still has to be drawn.
            if (view.CanBePrinted && ((this.CurrentView != view) || shouldUpdate))
            {
                if (this.IsPreviewStatusOn)
                {
                    this.DisposePreviewControl();
                    // The old child is detached before the new control is created, so the host
                    // never holds a disposed control.
                    this.mPreviewContent.Child = null;
                    PreviewControl previewControl = new PreviewControl(this.Document, view.Id);
                    try
                    {
                        // A failed zoom is ignored on purpose. The preview control is still shown
                        // at its default zoom instead of aborting the whole preview.
                        previewControl.UIView.ZoomToFit();
                    }
                    catch (Exception)
                    {
                    }
                    this.mPreviewContent.Visible = true;
                    this.mPreviewContent.Child = previewControl;
                    this.LastShownView = view;
                    this.TurnOnPreviewUI(view);
                }

                this.CurrentView = view;

                // Views without a list item, such as views whose type has no icon, are previewed
                // but get no row highlighted.
                if (this.ViewListItemDataMap.ContainsKey(this.CurrentView))
                {
                    this.ActiveExportViewListItem = this.ViewListItemDataMap[this.CurrentView];
                }
            }
        }

        private void SetPreviewHintText(string previewHint)
        {
            this.mLabelPreviewHint.Text = previewHint;
            // The label trims with an ellipsis, so the full text is repeated in a wrapping
            // tooltip.
            TextBlock textBlock = new TextBlock();
            textBlock.Text = previewHint;
            textBlock.TextWrapping = TextWrapping.Wrap;
            this.mLabelPreviewHint.ToolTip = textBlock;
        }

        /// <summary>
        /// Unregister the events, destroy the preview control.
        /// </summary>
        private void DisposePreviewControl()
        {
            PreviewControl previewControl = this.mPreviewContent.Child as PreviewControl;
            if (previewControl != null)
            {
                // The host and control are hidden before disposal so the disposed control is not
                // painted in between.
                this.mPreviewContent.Visible = false;
                previewControl.Visibility = Visibility.Hidden;

                previewControl.Dispose();
            }
        }

        /// <summary>
        /// Sort the ListView on the grid view.
        /// </summary>
        /// <param name="headerClicked">The view header.</param>
        /// <param name="lastHeaderClicked">The last clicked view header.</param>
        /// <param name="lastDirection">The last sort order.</param>
        /// <param name="listViewItems">The view sheet set</param>
        private void SortListView(GridViewColumnHeader headerClicked, ref GridViewColumnHeader lastHeaderClicked,
            ref ListSortDirection lastDirection, ItemCollection listViewItems, string defaultSortBy)
        {
            // Clicks on the padding header past the last column, or on headers without a column,
            // are ignored.
            if ((headerClicked != null) && (headerClicked.Column != null) &&
                (headerClicked.Role != GridViewColumnHeaderRole.Padding))
            {
                ListSortDirection direction;
                // Determine the direction
                if (headerClicked != lastHeaderClicked)
                {
                    direction = ListSortDirection.Ascending;
                }
                else if (lastDirection == ListSortDirection.Ascending)
                {
                    direction = ListSortDirection.Descending;
                }
                else
                {
                    direction = ListSortDirection.Ascending;
                }

                // The header Tag must be the name of the bound item property to sort by, such as
                // "ViewType" or "ViewName".
                string header = headerClicked.Tag.ToString();
                this.Sort(header, defaultSortBy, direction, listViewItems);

                if (direction == ListSortDirection.Ascending)
                {
                    headerClicked.Column.HeaderTemplate =
                        this.Resources["HeaderTemplateArrowUp"] as DataTemplate;
                }
                else
                {
                    headerClicked.Column.HeaderTemplate =
                        this.Resources["HeaderTemplateArrowDown"] as DataTemplate;
                }

                // Only the newly clicked column keeps a sort arrow.
                if ((lastHeaderClicked != null) && (lastHeaderClicked != headerClicked))
                {
                    lastHeaderClicked.Column.HeaderTemplate = null;
                }

                lastHeaderClicked = headerClicked;
                lastDirection = direction;
            }
        }

        /// <summary>
        /// The Sort function.
        /// </summary>
        /// <param name="sortBy">Sort information.</param>
        /// <param name="direction">Sort type.</param>
        private void Sort(string sortBy, string defaultSortByPropertyName, ListSortDirection direction, ItemCollection listViewItems)
        {
            ICollectionView defaultView = CollectionViewSource.GetDefaultView(listViewItems);
            // Clearing first means only the latest header click determines the order, plus the
            // tie-breaker.
            defaultView.SortDescriptions.Clear();

            var selectedSortDescription = new SortDescription(sortBy, direction);

            defaultView.SortDescriptions.Add(selectedSortDescription);

            // The default property is added as a tie-breaker, so equal keys, such as two views of
            // the same type, are ordered by name.
            if (sortBy != defaultSortByPropertyName) // Ensure that we don't have multiple similar SortDescriptions
                defaultView.SortDescriptions.Add(new SortDescription(defaultSortByPropertyName, ListSortDirection.Ascending));

            defaultView.Refresh();
        }

        /// <summary>
        /// Update the Include state of inner data.
        /// </summary>
        /// <param name="isIncluded">Indicates if the views are included.</param>
        private void SetAllItems(bool isIncluded)
        {
            // Only rows currently visible after the category filter and search are changed. Hidden
            // rows keep their state.
            ExportViewSetData exportImageSetData = (ExportViewSetData)this.mListViewSelectSets.SelectedItem;
            if (exportImageSetData == null)
            {
                return;
            }

            int itemsCount = this.mListViewOption.Items.Count;
            for (int i = 0; i < itemsCount; i++)
            {
                ExportViewListItemData item = this.mListViewOption.Items[i] as ExportViewListItemData;
                if ((item != null) && (item.Visible))
                {
                    item.Included = isIncluded;

                    if (isIncluded)
                    {
                        exportImageSetData.AddView(item.View);
                    }
                    else
                    {
                        exportImageSetData.RemoveView(item.View);
                    }
                }
            }
        }

        /// <summary>
        /// The document.
        /// </summary>
        public Document Document { get; private set; }

        /// <summary>
        /// Current clicked view.
        /// </summary>
        private View CurrentView { get; set; }

        /// <summary>
        /// Stores the mapping between view type and the corresponding icon path.
        /// </summary>
        private Dictionary<ViewType, string> ViewIconMap { get; set; }

        /// <summary>
        /// Store the mapping between view and the item.
        /// </summary>
        private Dictionary<View, ExportViewListItemData> ViewListItemDataMap { get; set; }

        /// <summary>
        /// All printable views in the document.
        /// </summary>
        private List<View> PrintableViews { get; set; }

        /// <summary>
        /// Gets the Default Set Name.
        /// </summary>
        private string DefaultSetName
        {
            get { return Properties.Resources.STR_DefaultSetName; }
        }

        /// <summary>
        /// Active export view.
        /// </summary>
        private ExportViewListItemData mActiveExportViewListItem;

        /// <summary>
        /// Gets or sets active export view list item.
        /// </summary>
        private ExportViewListItemData ActiveExportViewListItem
        {
            get
            {
                return this.mActiveExportViewListItem;
            }

            set
            {
                // The previous item loses its highlight before the new one gets it, so at most one
                // view name is highlighted.
                this.ResetDefaultViewNameStyle(this.mActiveExportViewListItem);
                this.mActiveExportViewListItem = value;
                this.HighlightActiveViewNameStyle(this.mActiveExportViewListItem);
            }
        }

        /// <summary>
        /// Active export view set.
        /// </summary>
        private ExportViewSetData _activeExportViewSetDataListItem;

        /// <summary>
        /// Set the highlight export view data list item.
        /// </summary>
        /// <param name="currentExportViewSetData">highlight export view data item</param>
        private void SetActiveExportViewSetDataListItem(ExportViewSetData currentExportViewSetData)
        {
            if (_activeExportViewSetDataListItem != null)
            {
                // The previously active set is restored to the default style, so only one set name
                // is highlighted.
                _activeExportViewSetDataListItem.ViewSheetSetNameColor = ExportViewListItemData._defaultViewNameColor;
                _activeExportViewSetDataListItem.ViewSheetSetNameFontWeight = ExportViewListItemData._defaultViewNameFontWeight;
            }

            _activeExportViewSetDataListItem = currentExportViewSetData;

            if (_activeExportViewSetDataListItem != null)
            {
                _activeExportViewSetDataListItem.ViewSheetSetNameColor = ExportViewListItemData._activeViewNameColor;
                _activeExportViewSetDataListItem.ViewSheetSetNameFontWeight = ExportViewListItemData._activeViewNameFontWeight;
            }
        }

        /// <summary>
        /// Initialize set selection.
        /// Select the first included set, otherwise select the first set.
        /// </summary>
        private void InitializeSetSelection()
        {
            // if there is no active selected, create a new set.
            if (this.mListViewSelectSets.Items.Count == 0)
            {
                // canUseKeyName is false here, so the initial set always gets a numbered name such
                // as "<default name> 1". It is not selected here; the selection logic below picks
                // it.
                ExportViewSetData exportViewSetData = this.AppendNewViewSheetSet(this.InitialData.DefaultViewSetName, false, false);
                IList<View> newAddedViews = this.InitialData.NewSetViews;
                // Views requested by the caller are added only when no sets existed. If sets
                // already exist, NewSetViews is ignored.
                foreach (var view in newAddedViews)
                {
                    exportViewSetData.AddView(view);
                }
            }

            // The first set flagged Included is preferred, in the current sorted order. Without
            // one, index 0 is selected.
            var selectedExportViewSetData = this.mListViewSelectSets.Items.OfType<ExportViewSetData>()
                .FirstOrDefault(e => e.Included == true);
            if (selectedExportViewSetData != null)
            {
                this.mListViewSelectSets.SelectedItem = selectedExportViewSetData;
            }
            else
            {
                this.mListViewSelectSets.SelectedIndex = 0;
            }

            ExportViewSetData viewSheetSetData = (ExportViewSetData)this.mListViewSelectSets.SelectedItem;
            // A new set is shown against the whole model so the user can pick views for it. An
            // existing set is shown with its own contents.
            if (viewSheetSetData != null && !viewSheetSetData.IsNew)
            {
                this.SelectFilter(ViewFilter.AllViewsAndSheetsInSet);
            }
            else
            {
                this.SelectFilter(ViewFilter.AllViewsAndSheetsInModel);
            }
        }

        /// <summary>
        /// Append a new view sheet set.
        /// </summary>
        /// <param name="keyName">Base name.</param>
        /// <param name="canUseKeyName">If true, use key name directly.</param>
        /// <param name="setCurrentSelected">If true, set the created view sheet set as current selected.</param>
        /// <returns>the created view sheet set.</returns>
        private ExportViewSetData AppendNewViewSheetSet(string keyName = "", bool canUseKeyName = false, bool setCurrentSelected = true)
        {
            string uniqueName = GetUniqueNewSetName(keyName, canUseKeyName);

            // New sets start with Included set to false.
            ExportViewSetData setData = new ExportViewSetData(uniqueName, false);
            this.mListViewSelectSets.Items.Add(setData);

            if (setCurrentSelected)
            {
                this.mListViewSelectSets.SelectedItem = setData;
                this.mListViewSelectSets.ScrollIntoView(setData);
                // This may leave the filter index unchanged, in which case the refresh comes from
                // the set selection change.
                this.SelectFilter(ViewFilter.AllViewsAndSheetsInModel);
            }

            return setData;
        }

        /// <summary>
        /// Return a List of existing sheet set names.
        /// </summary>
        /// <returns>A List of Sheet sets.</returns>
        private List<string> GetSetNames()
        {
            List<string> setNames = new List<string>();
            foreach (ExportViewSetData item in this.mListViewSelectSets.Items)
            {
                setNames.Add(item.ViewSheetSetName);
            }

            return setNames;
        }

        /// <summary>
        /// Returns a non-conflicting name.
        /// If keyName is not provided, use the default DefaultSetName as the base.
        /// Dynamically generates a new name if keyName is already used.
        /// </summary>
        /// <param name="keyName">
        /// A keyname, can be null.
        /// If the keyName string ends with a number it will return a integer sequence depends on the canUseKey flag.
        /// </param>
        /// <param name="canUseKeyName">
        /// If the flag is false, start a integer increasing squence.
        /// If the flag is true, keyname is supposed to work with the integer sequence.
        /// </param>
        /// <returns>A unique name for a set.</returns>
        private string GetUniqueNewSetName(string keyName = "", bool canUseKeyName = false)
        {
            // A null or empty key name falls back to the default set name from the resources.
            if (string.IsNullOrEmpty(keyName))
            {
                keyName = this.DefaultSetName;
            }

            List<string> setNames = this.GetSetNames();

            // A free key name is only used unchanged when the caller allows it. Otherwise a suffix
            // is always appended, even if the bare name is free.
            if (canUseKeyName && !setNames.Contains(keyName))
            {
                return keyName;
            }

            // Suffixes start at 1 and take the first unused number. For example, with "A 1" and "A
            // 3" present, key "A" gives "A 2". This loop always ends, because the name list is
            // finite.
            int suffix = 1;
            string uniqueName = string.Empty;
            do
            {
                // Invariant culture keeps the suffix digits the same under any user locale.
                uniqueName = keyName + " " + suffix.ToString(CultureInfo.InvariantCulture);
                if (!setNames.Contains(uniqueName))
                {
                    break;
                }

                suffix++;
            }
            while (true);

            return uniqueName;
        }

        /// <summary>
        /// Preview status.
        /// </summary>
        private bool IsPreviewStatusOn
        {
            // The preview panel's visibility is the only record of whether preview is on.
            get { return this.PreviewPanel.Visibility == Visibility.Visible; }
        }

        /// <summary>
        /// Turn on preview or review.
        /// </summary>
        private void TurnOnPreview()
        {
            this.TogglePreview(true);

            // The preview is built at ApplicationIdle priority, after TogglePreview's layout
            // changes are processed, so the preview control is created inside a panel that already
            // has its size.
            this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                this.UpdatePreviewContent(this.LastClickedView);
            }));
        }

        /// <summary>
        /// Turn off preview.
        /// </summary>
        private void TurnOffPreview()
        {
            this.TogglePreview(false);
        }

        /// <summary>
        /// Toggle the preview.
        /// </summary>
        /// <param name="turnOn">True for turn on.</param>
        private void TogglePreview(bool turnOn)
        {
            string turnOnOffStr = turnOn ? Properties.Resources.STR_PreviewStatusOn : Properties.Resources.STR_PreviewStatusOff;
            this.mButtonPreview.Content = turnOnOffStr;

            WindowInteropHelper helper = new WindowInteropHelper(this);
            IntPtr hWnd = helper.Handle;

            // The visibility checks make repeated calls idempotent, so the window width is
            // adjusted at most once per real state change.
            if (turnOn && !this.IsPreviewStatusOn)
            {
                this.PreviewPanel.Visibility = Visibility.Visible;
                // UpdateLayout forces a measure pass so ActualWidth holds the real panel width
                // rather than 0 from the collapsed state.
                this.PreviewPanel.UpdateLayout();

                // The window grows to the left by the panel width so the set and view lists stay
                // where they were on screen. Width is raised before MinWidth so MinWidth never
                // exceeds Width. For example, a 680-wide window with a 300-wide panel becomes
                // Width 980, MinWidth 980, with Left 300 smaller.
                this.mWindow.Left -= this.PreviewPanel.ActualWidth;
                this.mWindow.Width += this.PreviewPanel.ActualWidth;
                this.mWindow.MinWidth += this.PreviewPanel.ActualWidth;
            }
            else if (!turnOn && this.IsPreviewStatusOn)
            {
                // The width is read before the panel is collapsed, because a collapsed panel
                // reports an ActualWidth of 0 and the window would then not shrink at all.
                double width = this.PreviewPanel.ActualWidth;

                this.PreviewPanel.Visibility = Visibility.Collapsed;

                this.mWindow.Left += width;
                // MinWidth is lowered before Width because shrinking Width first while MinWidth
                // still includes the panel would be clamped back by WPF. For example, with the
                // 300-wide panel, 980 and 980 become MinWidth 680 and then Width 680.
                this.mWindow.MinWidth -= width;
                this.mWindow.Width -= width;
            }
        }

        /// <summary>
        /// Clear the search database.
        /// </summary>
        private void ClearSearchDatabase()
        {
            this.VisibleExportViewListItemDataList.Clear();
        }

        /// <summary>
        /// Creates a regex search command for the given keyword.
        /// </summary>
        /// <param name="keyWord">The given keyword.</param>
        /// <param name="escapeKeyWord">Escape or not.</param>
        /// <returns>The regex search command.</returns>
        private string CreateSearchKeyWord(string keyWord, bool escapeKeyWord = true)
        {
            // Each keyword becomes a lookahead anchored at the start, so every keyword must occur
            // somewhere in the name, in any order. For example, "level 1" gives
            // "(?=.*?level)(?=.*?1)", which matches "1 - Level 2". Escaping makes characters such
            // as "(" or "." match literally.
            return "(?=.*?" + (escapeKeyWord ? Regex.Escape(keyWord) : keyWord) + ")";
        }

        /// <summary>
        /// Search the input key words with the visible view listitems.
        /// </summary>
        private void SearchKeyWords()
        {
            string searchTextLower = this.mTextBoxSearch.Text.Trim().ToLower();

            if (string.IsNullOrEmpty(searchTextLower))
            {
                // An empty search makes every item of the current filter result visible again.
                // Items hidden by the category filter are not in this list and stay hidden.
                foreach (ExportViewListItemData item in this.VisibleExportViewListItemDataList)
                {
                    item.Visible = true;
                }
            }
            else
            {
                List<char> charList = new List<char>();
                charList.Add(' ');
                char[] splitChars = charList.ToArray();
                // Runs of spaces produce no empty keywords, so "a  b" yields two lookaheads, not
                // three.
                string[] keyWords = searchTextLower.Split(splitChars, StringSplitOptions.RemoveEmptyEntries);

                string completeKeyWord = string.Empty;
                int length = keyWords.Length - 1;
                for (int i = 0; i < keyWords.Length; i++)
                {
                    completeKeyWord += this.CreateSearchKeyWord(keyWords[i]);
                }

                // Only items that passed the category filter are tested, so the search can only
                // narrow the filter result, never widen it.
                foreach (ExportViewListItemData item in this.VisibleExportViewListItemDataList)
                {
                    // Matching is case-insensitive and culture-invariant, so the earlier ToLower
                    // only affects splitting and the empty check.
                    Match match = Regex.Match(item.ViewName, completeKeyWord, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

                    item.Visible = match.Success;
                }
            }
        }

        /// <summary>
        /// Update the button status.
        /// </summary>
        private void UpdateSearchClearButtonStatus()
        {
            bool shouldTurnOn = this.mTextBoxSearch.Text.Length > 0;
            if (shouldTurnOn)
            {
                this.mButtonSearchClear.Visibility = Visibility.Visible;
                // The right border of 20 leaves room for the 18-wide clear button overlaid on the
                // text box, so typed text does not run under it.
                this.mTextBoxSearch.BorderThickness = new Thickness(1, 1, 20, 1);
            }
            else
            {
                this.mTextBoxSearch.BorderThickness = new Thickness(1, 1, 1, 1);
                this.mButtonSearchClear.Visibility = Visibility.Hidden;
                // Focus returns to the search box once it is emptied, for example after the clear
                // button is used.
                this.mTextBoxSearch.Focus();
            }
        }

        /// <summary>
        /// Create set.
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="e">arguments.</param>
        private void mButtonCreateSet_Click(object sender, RoutedEventArgs e)
        {
            string uniqueName = this.GetUniqueNewSetName();

            NewNameDlg newNameDlg = new NewNameDlg(uniqueName, this.GetSetNames(), false);

            newNameDlg.Text = Properties.Resources.STR_NewSet;

            if (newNameDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // With canUseKeyName true, the user's name is kept as typed unless it already
                // exists, in which case a numbered suffix is appended.
                this.AppendNewViewSheetSet(newNameDlg.NewName, true);
                this.UpdateViewsState();
            }
        }

        /// <summary>
        /// Duplicate set.
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="e">arguments.</param>
        private void mButtonDuplicateSet_Click(object sender, RoutedEventArgs e)
        {
            ExportViewSetData selectedSetData = (ExportViewSetData)this.mListViewSelectSets.SelectedItem;
            if (selectedSetData == null)
            {
                return;
            }

            string baseName = string.Format(Properties.Resources.STR_DuplicateNameTemplate, selectedSetData.ViewSheetSetName);
            // The duplicate name is built from a template around the source name and used as-is
            // when free. Otherwise it gets a numeric suffix.
            string uniqueName = this.GetUniqueNewSetName(baseName, true);
            NewNameDlg newNameDlg = new NewNameDlg(uniqueName, this.GetSetNames(), false);

            newNameDlg.Text = Properties.Resources.STR_DuplicateSet;

            if (newNameDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ExportViewSetData duplicateSetData = this.AppendNewViewSheetSet(newNameDlg.NewName, true);
                // AppendNewViewSheetSet has already selected the new, still-empty set, which
                // refreshed the view checks. The views are copied afterwards, so the check states
                // have to be refreshed again here.
                selectedSetData.AssignViewsTo(duplicateSetData);
                this.UpdateViewsState();
            }
        }

        /// <summary>
        /// Rename set.
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="e">arguments.</param>
        private void mButtonRenameSet_Click(object sender, RoutedEventArgs e)
        {
            ExportViewSetData currentSet = (ExportViewSetData)this.mListViewSelectSets.SelectedItem;
            if (currentSet == null)
            {
                return;
            }

            NewNameDlg renameDlg = new NewNameDlg(currentSet.ViewSheetSetName, this.GetSetNames(), true);
            renameDlg.Text = Properties.Resources.STR_RenameSet;

            if (renameDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                currentSet.ViewSheetSetName = renameDlg.NewName;
            }
        }

        /// <summary>
        /// Delete set.
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="e">arguments.</param>
        private void mButtonDeleteSet_Click(object sender, RoutedEventArgs e)
        {
            ExportViewSetData currentSet = (ExportViewSetData)this.mListViewSelectSets.SelectedItem;
            if (currentSet == null)
            {
                return;
            }

            TaskDialog deleteSetDlg = new TaskDialog(Properties.Resources.STR_DeleteSet);
            deleteSetDlg.MainInstruction = Properties.Resources.STR_ConfirmDeleteSetMessage;
            deleteSetDlg.CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.Cancel;
            deleteSetDlg.TitleAutoPrefix = false;
            TaskDialogResult tRes = deleteSetDlg.Show();

            // remove if the user choose yes.
            if (tRes == TaskDialogResult.Yes)
            {
                // The index is taken before removal, so the item above the deleted one gets
                // selected. Deleting the top item gives -1, which becomes 0.
                int index = this.mListViewSelectSets.SelectedIndex - 1;

                this.mListViewSelectSets.Items.Remove(currentSet);
                // The set is both removed from the list and marked deleted. Sets that were never
                // saved leave no trace, since they are not in the initial list.
                currentSet.Delete();

                // The list is never left empty. Deleting the last set adds a fresh default-named
                // set and selects it.
                if (this.mListViewSelectSets.Items.Count == 0)
                {
                    this.AppendNewViewSheetSet();
                }
                else
                {
                    this.mListViewSelectSets.SelectedIndex = index < 0 ? 0 : index;
                }
            }
        }

        /// <summary>
        /// Code behind: Update view after set change.
        /// Event raise when the selection is changed on the list view.
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="e">arguments.</param>
        private void mListViewSelectSetsOption_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.UpdateViewsState();
            // Changing sets clears the search. The resulting TextChanged event then reruns the
            // search over the new set's list.
            this.mTextBoxSearch.Text = string.Empty;
        }

        /// <summary>
        /// The dialog is about to close, do some clean-up.
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="e">the arguments.</param>
        private void ExportViewSelectorDlg_Closed(object sender, EventArgs e)
        {
            this.DisposePreviewControl();
        }

        /// <summary>
        /// When window loaded, fill the list.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (View view in this.PrintableViews)
            {
                // Views whose type maps to a null icon are left out of the list. Every ViewType a
                // printable view can have needs an entry in ViewIconMap, because the indexer
                // throws KeyNotFoundException for a missing key.
                if (this.ViewIconMap[view.ViewType] != null)
                {
                    ExportViewListItemData bindingData = new ExportViewListItemData
                    {
                        View = view,
                        Visible = true,
                        Included = false,
                        ViewName = view.Title,
                        ViewNameColor = ExportViewListItemData._defaultViewNameColor,
                        ViewNameFontWeight = ExportViewListItemData._defaultViewNameFontWeight,
                        TypeIconUri = this.ViewIconMap[view.ViewType],
                        ViewType = view.ViewType,
                        Modifiable = true,
                        Id = view.Id
                    };
                    this.mListViewOption.Items.Add(bindingData);
                    // Each View can be added only once, because Dictionary.Add throws on a
                    // duplicate key.
                    this.ViewListItemDataMap.Add(bindingData.View, bindingData);
                }
            }

            // Sort by the ViewType by default.
            this.Sort("ViewType", ViewsDefaultSortByPropertyName, this.mLastDirection, this.mListViewOption.Items);

            // The panel starts collapsed, so this only sets the preview button caption. The window
            // width is left unchanged.
            this.TurnOffPreview();

            this.InitializeSetSelection();

            this.UpdateSearchClearButtonStatus();
        }

        /// <summary>
        /// Process sort event.
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="e">the arguments.</param>
        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader header = e.OriginalSource as GridViewColumnHeader;
            this.SortListView(header, ref this.mLastHeaderClicked, ref this.mLastDirection, this.mListViewOption.Items,
                ExportViewSelectorDlg.ViewsDefaultSortByPropertyName);
        }

        private void SelectSetsGridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader header = e.OriginalSource as GridViewColumnHeader;

            this.SortListView(header, ref this.mSelectSetsLastHeaderClicked, ref this.mSelectSetsLastDirection,
                this.mListViewSelectSets.Items, ExportViewSelectorDlg.ViewSetsDefaultSortByPropertyName);
        }

        /// <summary>
        /// Handle the checkbox check state changed logic on the mListViewOption listview.
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="e">the arguments.</param>
        private void mListViewOptionCheckBox_Click(object sender, RoutedEventArgs e)
        {
            this.OnCheckBoxStatusChanged(sender, e);
        }

        private void mButtonCheckAll_Click(object sender, RoutedEventArgs e)
        {
            this.SetAllItems(true);
        }

        private void mButtonCheckNone_Click(object sender, RoutedEventArgs e)
        {
            this.SetAllItems(false);
        }

        /// <summary>
        /// Save and close of the dialog box.
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="e">the arguments.</param>
        private void mButtonSave_Click(object sender, RoutedEventArgs e)
        {
            // With nothing changed, the dialog closes with a false result and the Save event is
            // not raised.
            if (!this.IsDirty)
            {
                this.JournalFYI("Nothing changed, just close the dialog because it says 'Save&Close'.");
                this.DialogResult = false;
                return;
            }

            // With no subscriber, nothing is saved and the dialog stays open.
            if (this.Save != null)
            {
                try
                {
                    IList<ExportViewSetData> exportOptionData = this.GetExportViewSetDataList();
                    ExportViewSelectorSaveEventArgs args = new ExportViewSelectorSaveEventArgs(this.Document,
                        exportOptionData, InitialData.NeedUpgrade);
                    this.Save(this, args);

                    // The dialog closes only when a subscriber sets Handled. Otherwise it stays
                    // open with the edits intact.
                    if (args.Handled)
                        this.DialogResult = true;
                    else
                        this.JournalFYI("Save canceled.");
                }
                catch (Exception exception)
                {
                    // A failing save is logged to the journal and the dialog stays open.
                    this.JournalFYI(string.Format("{0} - {1}", "Error on saving", exception.Message));
                }
            }
            else
            {
                this.JournalFYI("No save event handler registered");
            }
        }

        /// <summary>
        /// A log helper to display message in journal file.
        /// </summary>
        /// <param name="message">the message.</param>
        private void JournalFYI(string message)
        {
            // Journal entries are prefixed with this assembly's name so they can be told apart
            // from other journal comments.
            this.Document.Application.WriteJournalComment(
                string.Format("{0}: {1}", Assembly.GetAssembly(this.GetType()).GetName().Name, message), true);
        }

        /// <summary>
        /// mButtonCancel cilck.
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="e">args.</param>
        private void mButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        ///  event for hyperlinkForPublishingViewsHelp Hyperlink
        /// </summary>        
        private void hyperlinkForPublishingViewsHelp_Click(object sender, RoutedEventArgs e)
        {
            var help = new ContextualHelp(ContextualHelpType.ContextId, "HID_VIEWS_FOR_A360");
            if (null != help)
            {
                help.Launch();
            }
        }

        /// <summary>
        /// set view name active 
        /// </summary>
        private void HighlightActiveViewNameStyle(ExportViewListItemData bindingData)
        {
            if (null != bindingData)
            {
                bindingData.ViewNameColor = ExportViewListItemData._activeViewNameColor;
                bindingData.ViewNameFontWeight = ExportViewListItemData._activeViewNameFontWeight;
            }
        }

        private void ResetDefaultViewNameStyle(ExportViewListItemData bindingData)
        {
            if (null != bindingData)
            {
                bindingData.ViewNameColor = ExportViewListItemData._defaultViewNameColor;
                bindingData.ViewNameFontWeight = ExportViewListItemData._defaultViewNameFontWeight;
            }
        }

        private void NameTextBlockCell_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Clicks that arrive before the window has loaded are ignored.
            if (!mWindow.IsLoaded)
            {
                return;
            }

            var textBlock = sender as TextBlock;
            if (null == textBlock)
            {
                return;
            }

            View view = textBlock.Tag as View;
            if (null == view)
            {
                return;
            }

            this.LastClickedView = view;
            this.UpdatePreviewContent(view);
            return;
        }

        /// <summary>
        /// Code behind: Refresh content on category combobox's changing event.
        /// This is used to filter the viewlist of current view sheet set.
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="e">arguments.</param>
        private void mComboBoxCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes raised while the window is still loading are ignored, because the
            // view list is not filled until Window_Loaded.
            if (!mWindow.IsLoaded)
            {
                return;
            }

            this.RefreshContents();
        }

        /// <summary>
        /// Sync the pane scroll with the viewer.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">event arguments</param>
        private void mListViewOption_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The wheel is redirected to the outer ScrollViewer at half speed. One 120-unit notch
            // scrolls 60 units, and marking it handled stops the inner ListView from also
            // scrolling.
            this.mScrollBar.ScrollToVerticalOffset(this.mScrollBar.VerticalOffset - (e.Delta / 2));
            e.Handled = true;
        }

        /// <summary>
        /// On the ListView of View Sheet Sets, we need to sync the selected view.
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="e">arguments.</param>
        private void mListViewSelectSetsOption_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // This does the same for the set list: half the wheel delta, applied to its outer
            // ScrollViewer.
            this.mScrollBarSelectSets.ScrollToVerticalOffset(this.mScrollBarSelectSets.VerticalOffset - (e.Delta / 2));
            e.Handled = true;
        }

        /// <summary>
        /// On the button of preview, we need to turn on/off the image content.
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="e">arguments.</param>
        private void mButtonPreview_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsPreviewStatusOn)
            {
                this.TurnOffPreview();
            }
            else
            {
                this.TurnOnPreview();
            }
        }

        private void mTextBoxSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.UpdateSearchClearButtonStatus();
            this.SearchKeyWords();
        }

        private void mButtonSearchClear_Click(object sender, RoutedEventArgs e)
        {
            this.mTextBoxSearch.Text = string.Empty;
        }

        /// <summary>
        /// Filter view by category
        /// </summary>
        private enum ViewFilter
        {
            /// <summary>
            /// Filter 3D views in selected view sheet set.
            /// </summary>
            ThreeDViewsInSet,

            /// <summary>
            /// Filter non-sheet views in selected view sheet set.
            /// </summary>
            ViewsInSet,

            /// <summary>
            /// Filter sheets in selected view sheet set.
            /// </summary>
            SheetsInSet,

            /// <summary>
            /// All views and sheets in selected view sheet set.
            /// </summary>
            AllViewsAndSheetsInSet,

            /// <summary>
            /// Filter 3D views.
            /// </summary>
            ThreeDViewsInModel,

            /// <summary>
            /// Filter non-sheet views.
            /// </summary>
            ViewsInModel,

            /// <summary>
            /// Filter sheets in whole model.
            /// </summary>
            SheetsInModel,

            /// <summary>
            /// All views and sheets.
            /// </summary>
            AllViewsAndSheetsInModel
        }
    }
}
