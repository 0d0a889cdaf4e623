/*
 * Shows a Revit child window for picking and editing view/sheet sets. The constructor builds a
 * ViewSheetSetViewModel, makes it the DataContext and reads the document's browser organizations
 * for the print-order dialog. Checkbox and selection handlers in the list edit
 * CurrentViewSheetSetEntity.ViewIds, mirror the list selection into each ViewEntity's Active flag,
 * and drive an optional preview panel that hosts a Revit PreviewControl. Create, copy, rename and
 * delete keep the set collection sorted by name, and delete queues saved sets in _pendingForDel.
 * Most handlers end by recomputing IsModified, which SaveViewSheetSets clears after a committed
 * save.
 */
#pragma warning disable IL3003, IL3053, IDE1006, IDE0049

namespace Autodesk.Revit.Addin.ViewSheetSetUI;

using Autodesk.Revit.Addin.ViewSheetSetUI.Controller;
using Autodesk.Revit.Addin.ViewSheetSetUI.Dialog;
using Autodesk.Revit.Addin.ViewSheetSetUI.Extensions;
using Autodesk.Revit.Addin.ViewSheetSetUI.Model;
using Autodesk.Revit.Addin.ViewSheetSetUI.Properties;
using Autodesk.Revit.Addin.ViewSheetSetUI.ViewModel;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Threading;
using RevitWindow = Autodesk.UI.Windows.ChildWindow;

public partial class SelectViewsSheetsDlg : RevitWindow
{
    #region Data context

    /// <summary>
    /// Registered as a dependency property so that bindings and triggers can observe changes to the
    /// modified state; it is written only through NotifyModifiedChanged and the print-order
    /// handler.
    /// </summary>
    public static readonly DependencyProperty IsModifiedProperty =
    DependencyProperty.Register("IsModified", typeof(bool), typeof(SelectViewsSheetsDlg));

    public bool IsModified
    {
        get { return (bool)GetValue(IsModifiedProperty); }
        set { SetValue(IsModifiedProperty, value); }
    }

    /// <summary>
    /// Created once in the constructor; it is also the window's DataContext, so bindings and
    /// code-behind share the same instance.
    /// </summary>
    private ViewSheetSetViewModel _viewSheetSetViewModel;

    public ViewSheetSetViewModel ViewModel
    {
        get
        {
            return _viewSheetSetViewModel;
        }
    }

    /// <summary>
    /// Forwards to the view model, so assigning a set here changes the set the bound list shows.
    /// </summary>
    public IViewSheetSetEntity CurrentViewSheetSetEntity
    {
        get
        {
            return _viewSheetSetViewModel.CurrentViewSheetSetEntity;
        }
        set
        {
            _viewSheetSetViewModel.CurrentViewSheetSetEntity = value;
        }
    }

    /// <summary>
    /// Saved sets (ViewSheetSetEntity) that the user deleted in this dialog; they are handed to
    /// SaveViewSheetSets, and any entry makes HasModified report a change.
    /// </summary>
    private List<ViewSheetSetEntity> _pendingForDel;

    #endregion

    #region Public Functionalities

    private Document _doc;
    private ViewSheetSetUIData _data;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="doc"></param>
    /// <param name="data"></param>
    internal SelectViewsSheetsDlg(Document doc, ViewSheetSetUIData data)
    {
        InitializeComponent();
        _doc = doc;
        _data = data;

        // Makes the host's parent window the Win32 owner of this WPF window.
        System.Windows.Interop.WindowInteropHelper interopHelper = new System.Windows.Interop.WindowInteropHelper(this);
        interopHelper.Owner = data.GetParentHwnd();

        _viewSheetSetViewModel = new ViewSheetSetViewModel(doc, data);

        _pendingForDel = new List<ViewSheetSetEntity>();

        DataContext = _viewSheetSetViewModel;

        ComboBoxFilter.ItemsSource = _viewSheetSetViewModel.ViewFilterItems;

        // The filter combo's index matches the integer value of a ViewFilterType, as
        // CheckBoxInFilterCombo_Checked relies on.
        ComboBoxFilter.SelectedIndex = 1;
        FilteredElementCollector schemaCollector = new FilteredElementCollector(doc);

        // Every BrowserOrganization in the document, passed with the active sheet and view
        // organizations to SortViewSheetSetDlg.
        AvailableSchemas = schemaCollector.OfClass(typeof(BrowserOrganization)).OfType<BrowserOrganization>().ToList();
        ActiveSheetSchema = BrowserOrganization.GetCurrentBrowserOrganizationForSheets(doc);
        ActiveViewSchema = BrowserOrganization.GetCurrentBrowserOrganizationForViews(doc);

        // Records where the print-order column sits before it can be removed, so
        // ShowColumnPrintOrder can put it back in the same place; this must run before the first
        // ShowColumnPrintOrder call.
        _printOrderColumnIndex = GridViewInsideListViewOption.Columns.IndexOf(ListViewOptionColumnViewIndex);
        ViewModel.ShowColumnHandler += ShowColumnPrintOrder;
        // Applies the initial state once, because the subscription on the line above only fires on
        // later changes.
        ShowColumnPrintOrder(this, new ShowUnselectedListItemEventArgs(!ViewModel.HideUnCheckedViews));
    }

    private int _printOrderColumnIndex;
    /// <summary>
    /// The argument is inverted relative to the column: Visible true means unchecked views are
    /// listed, so the print-order column is removed; when only checked views are shown it is
    /// reinserted. With HideUnCheckedViews true the constructor passes Visible false and the column
    /// appears. The Contains checks make repeated calls harmless.
    /// </summary>
    private void ShowColumnPrintOrder(object? sender, ShowUnselectedListItemEventArgs? arg)
    {
        if (arg == null) { return; }
        if (arg.Visible)
        {
            if (GridViewInsideListViewOption.Columns.Contains(ListViewOptionColumnViewIndex))
            {
                //hide order
                GridViewInsideListViewOption.Columns.Remove(ListViewOptionColumnViewIndex);
            }
        }
        else
        {
            if (!GridViewInsideListViewOption.Columns.Contains(ListViewOptionColumnViewIndex))
            {
                GridViewInsideListViewOption.Columns.Insert(_printOrderColumnIndex, ListViewOptionColumnViewIndex);
                //show order
            }
        }
    }

    public const string HelpContextId = "HID_CREATE_SHEET_SET";

    public IEnumerable<BrowserOrganization> AvailableSchemas { get; }

    public BrowserOrganization ActiveSheetSchema { get; }

    public BrowserOrganization ActiveViewSchema { get; }

    #endregion

    #region View Fitler
    /// <summary>
    /// Filter callback for a CollectionViewSource; items that are not a ViewEntity keep the event's
    /// default Accepted value.
    /// </summary>
    private void PrintableViews_Filter(object sender, FilterEventArgs e)
    {
        ViewEntity view = e.Item as ViewEntity;
        if (view != null)
        {
            if (view.Visible)
            {
                e.Accepted = true;
            }
            else
            {
                e.Accepted = false;
            }
        }
    }
    #endregion

    #region ListView Event Handler

    /// <summary>
    /// Serves both Checked and Unchecked; the helper tells them apart by RoutedEvent.Name. The
    /// selection is updated first so the check change then applies to the whole new selection.
    /// </summary>
    private void CheckBoxInListView_Checked(object sender, RoutedEventArgs e)
    {
        CheckBox? cb = sender as CheckBox;
        bool notifyViewCountChanged = false;
        if (cb != null)
        {
            ViewEntity? viewEntity = cb.Tag as ViewEntity;
            if (viewEntity != null)
            {
                CheckBoxInListView_HandleListViewSelection(viewEntity);
                notifyViewCountChanged = CheckBoxInListView_HandleBoxChecked(viewEntity, cb, e);
            }
        }

        //This check box state bind to different model so we need to notify view count changed in addition.
        _viewSheetSetViewModel.OnPropertyChanged("IncludeViewCountInCurrentView");
        // These notices are raised on every click, even when nothing changed, so bound counters
        // and the check-all state stay in step.
        _viewSheetSetViewModel.OnPropertyChanged("NeedSort");
        _viewSheetSetViewModel.OnPropertyChanged("AllVisibleIncluded");

        if (notifyViewCountChanged)
        {
            // Views are reloaded only when ViewIds was actually edited.
            _viewSheetSetViewModel.reloadViews();
        }

        NotifyModifiedChanged();
    }

    /// <summary>
    /// Makes a checkbox click act like a row click when that row is not already selected: a plain
    /// click replaces the selection, Shift extends it as a range and Ctrl adds the row. Clicks on
    /// an already selected row leave the selection as it is.
    /// </summary>
    private void CheckBoxInListView_HandleListViewSelection(ViewEntity viewEntity)
    {
        //user click on something that are not selected, we need to clear existing highlight
        if (!ListViewOption.SelectedItems.Contains(viewEntity))
        {
            //ctrl and shift are not down, we just want this item to be selected, clear old selections
            if ((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control &&
                (Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift)
            {
                ListViewOption.SelectedItems.Clear();
                ListViewOption.SelectedItems.Add(viewEntity);
            }
            else if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {                
                // The range uses positions in the current default view, so it follows whatever
                // sort is applied. For example, with rows 2 and 5 selected, Shift-clicking row 8
                // selects every row from 2 through 8.
                var collectionView =
                    CollectionViewSource.GetDefaultView(ListViewOption.ItemsSource)
                    .Cast<ViewEntity>().ToList();
                HashSet<ViewEntity> selectionViews =
                    ListViewOption.SelectedItems.Cast<ViewEntity>().ToHashSet();
                selectionViews.Add(viewEntity);
                IEnumerable<int> indexViews = selectionViews.Select(v => collectionView.IndexOf(v));
                int index_min = indexViews.Min();
                int index_max = indexViews.Max();

                for (int i = index_min; i <= index_max; ++i)
                {
                    //add everything in between
                    if (!ListViewOption.SelectedItems.Contains(collectionView[i]))
                    {
                        ListViewOption.SelectedItems.Add(collectionView[i]);
                    }
                }
            }
            else if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                //add
                if (!ListViewOption.SelectedItems.Contains(viewEntity))
                {
                    ListViewOption.SelectedItems.Add(viewEntity);
                }
            }
        }
    }

    /// <summary>
    /// Applies one checkbox change to the whole selection. Unchecking an included view removes
    /// every selected view's id, and checking an excluded view inserts every selected view that is
    /// missing. It returns true only when ViewIds was edited.
    /// </summary>
    private bool CheckBoxInListView_HandleBoxChecked(ViewEntity viewEntity, CheckBox tb, RoutedEventArgs e)
    {
        bool notifyViewCountChanged = false;

        List<ViewEntity> selectedViews = ListViewOption.SelectedItems.Cast<ViewEntity>().ToList();
        //we need to update with selection because the individual changed box might be different from selections
        //if we uncheck something within selection we remove the whole selection
        //if we check something within selection 
        if (e.RoutedEvent.Name == "Unchecked" && CurrentViewSheetSetEntity.ViewIds.Contains(viewEntity.Id))
        {
            foreach (ViewEntity v in selectedViews)
            {
                if (CurrentViewSheetSetEntity.ViewIds.Contains(v.Id))
                {
                    CurrentViewSheetSetEntity.ViewIds.Remove(v.Id);
                }
            }
            notifyViewCountChanged = true;
        }

        //mouse checked to handle case - it's checked because it is in same selected region as selected item that was checked
        if (e.RoutedEvent.Name == "Checked" && !CurrentViewSheetSetEntity.ViewIds.Contains(viewEntity.Id))
        {
            //take the view list, and insert in order.
            //need ViewIds to be ordered, refresh won't change collection, it changes ordering of C), insert view ID's as it's checked in the order of the original views
            List<ViewEntity> viewEntities = _viewSheetSetViewModel.PrintableViews.Where(
                v => v.Included || selectedViews.Contains(v)).ToList();

            foreach (ViewEntity view in viewEntities)
            {
                if (selectedViews.Contains(view) && !CurrentViewSheetSetEntity.ViewIds.Contains(view.Id))
                {
                    int index = viewEntities.IndexOf(view);
                    CurrentViewSheetSetEntity.ViewIds.Insert(index, view.Id);
                }
            }

            notifyViewCountChanged = true;
        }
        return notifyViewCountChanged;
    }

    /// <summary>
    /// Clears the list selection when the hide checkbox is clicked.
    /// </summary>
    private void HideCheckBox_UserClick(object sender, RoutedEventArgs e)
    {
        ListViewOption?.UnselectAll();
    }

    /// <summary>
    /// Copies the selection into the Active flags. The preview follows only when exactly one view
    /// is active and refreshing is not disabled, and it is cleared when none is active.
    /// </summary>
    private void ListViewOption_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        foreach(ViewEntity view in e.AddedItems?.OfType<ViewEntity>() ?? new List<ViewEntity>()) 
        { view.Active = true; }
        foreach(ViewEntity view in e.RemovedItems?.OfType<ViewEntity>() ?? new List<ViewEntity>()) 
        { view.Active = false; }

        _viewSheetSetViewModel.OnPropertyChanged("NumberOfActiveViewInCurrentView");

        if (_viewSheetSetViewModel.NumberOfActiveViewInCurrentView == 1 && !_viewSheetSetViewModel.DisablePreviewRefreshing)
        {
            UpdatePreview(_viewSheetSetViewModel.PrintableViews.Single(v => v.Active && v.Visible));
        }
        else if (_viewSheetSetViewModel.NumberOfActiveViewInCurrentView == 0)
        {
            ResetPreview();
        }

        NotifyModifiedChanged();
    }
    #endregion

    #region Non-changing events Handler

    /// <summary>
    /// Appends 1, 2, … to the default name until no existing set, in-session ones included, has
    /// that name. If "&lt;default&gt; 1" and "&lt;default&gt; 2" exist, it returns "&lt;default&gt;
    /// 3". Invariant culture keeps the digits unlocalized.
    /// </summary>
    private string GetUniqueNewSetName()
    {
        IEnumerable<string> existingSetNames = _viewSheetSetViewModel.ViewSheetSets.Select(vss => vss.Name);
        int seed = 1;
        string newSetName = "";
        while (true)
        {
            newSetName = Properties.Resources.STR_DefaultSetName + " " +
                seed.ToString(CultureInfo.InvariantCulture);
            if (!existingSetNames.Contains(newSetName))
            {
                break;
            }
            ++seed;
        }

        return newSetName;
    }

    private void ButtonCreate_Click(object sender, RoutedEventArgs e)
    {
        string newSetName = GetUniqueNewSetName();
        // The name dialog receives the names of the sets that are not in-session, and no source
        // set because this is a new set.
        NewNameDlg dlg = new NewNameDlg(newSetName,
            _viewSheetSetViewModel.ViewSheetSets.Where(vs => !vs.InSession).Select(vs => vs.Name).ToList(),
            isRename: false, null);

        if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
            // A new set starts with auto-sort on and the view model's default sheet and view
            // schemas.
            NewlyCreatedViewSheetSetEntity newViewSheetSetEntity = new NewlyCreatedViewSheetSetEntity(
                dlg.NewName, dlg.ViewIds,
                true,
                _viewSheetSetViewModel.DefaultSheetSchemaId,
                _viewSheetSetViewModel.DefaultViewSchemaId);
            _viewSheetSetViewModel.ViewSheetSets.Add(newViewSheetSetEntity);

            // The collection is replaced by a name-sorted copy and the change is raised
            // explicitly. The current set is assigned afterwards so it points at an item of the
            // new collection.
            _viewSheetSetViewModel.ViewSheetSets = new ObservableCollection<IViewSheetSetEntity>(
                _viewSheetSetViewModel.ViewSheetSets.OrderBy(view => view.Name)
                );

            CurrentViewSheetSetEntity = newViewSheetSetEntity;

            _viewSheetSetViewModel.OnPropertyChanged("ViewSheetSets");
        }
        // Recomputed even if the name dialog was cancelled.
        NotifyModifiedChanged();
    }

    /// <summary>
    /// In-session sets cannot be deleted. After confirmation, a saved set is queued in
    /// _pendingForDel while a newly created one is simply dropped from the list. Selection moves to
    /// the next set, or the previous one if the deleted set was last; for [A,B,C], deleting B
    /// selects C and deleting C selects B.
    /// </summary>
    private void ButtonDel_Click(object sender, RoutedEventArgs e)
    {
        if (CurrentViewSheetSetEntity is InSessionViewSheetSetEntity)
        {
            return;
        }

        TaskDialog td = new TaskDialog(Properties.Resources.STR_Deleting_Title);
        td.MainInstruction = Properties.Resources.STR_Deleting;
        td.CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.Cancel;
        td.TitleAutoPrefix = false;
        if (td.Show() != TaskDialogResult.Yes)
        {
            return;
        }

        //delete command also saves delete result into a pending for deletion list
        if (CurrentViewSheetSetEntity is ViewSheetSetEntity
            && !_pendingForDel.Contains(CurrentViewSheetSetEntity as ViewSheetSetEntity))
        {
            _pendingForDel.Add(CurrentViewSheetSetEntity as ViewSheetSetEntity);
        }

        IViewSheetSetEntity toSelect = null;
        if (_viewSheetSetViewModel.ViewSheetSets.Contains(CurrentViewSheetSetEntity))
        {
            int index = _viewSheetSetViewModel.ViewSheetSets.IndexOf(CurrentViewSheetSetEntity);
            if (index + 1 < _viewSheetSetViewModel.ViewSheetSets.Count)
            {
                toSelect = _viewSheetSetViewModel.ViewSheetSets[index + 1];
            }
            else if (index > 0)
            {
                toSelect = _viewSheetSetViewModel.ViewSheetSets[index - 1];
            }

            _viewSheetSetViewModel.ViewSheetSets.Remove(CurrentViewSheetSetEntity);

            _viewSheetSetViewModel.ViewSheetSets = new ObservableCollection<IViewSheetSetEntity>(
                _viewSheetSetViewModel.ViewSheetSets.OrderBy(view => view.Name)
                );
        }

        CurrentViewSheetSetEntity = toSelect ?? _viewSheetSetViewModel.ViewSheetSets.First();
        _viewSheetSetViewModel.OnPropertyChanged("ViewSheetSets");
        NotifyModifiedChanged();
    }

    /// <summary>
    /// Unlike create, the current set is passed to the name dialog, and the copy inherits its
    /// auto-sort flag and schemas.
    /// </summary>
    private void ButtonCopy_Click(object sender, RoutedEventArgs e)
    {

        string newSetName = GetUniqueNewSetName();
        NewNameDlg dlg = new NewNameDlg(newSetName,
            _viewSheetSetViewModel.ViewSheetSets.Where(vs => !vs.InSession).Select(vs => vs.Name).ToList(),
            isRename: false, CurrentViewSheetSetEntity);

        if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
            NewlyCreatedViewSheetSetEntity newViewSheetSetEntity = new NewlyCreatedViewSheetSetEntity(
                dlg.NewName, dlg.ViewIds,
                CurrentViewSheetSetEntity.IsAutoSort,
                CurrentViewSheetSetEntity.SheetSchemaId,
                CurrentViewSheetSetEntity.ViewSchemaId);
            _viewSheetSetViewModel.ViewSheetSets.Add(newViewSheetSetEntity);

            _viewSheetSetViewModel.ViewSheetSets = new ObservableCollection<IViewSheetSetEntity>(
                _viewSheetSetViewModel.ViewSheetSets.OrderBy(view => view.Name)
                );

            CurrentViewSheetSetEntity = newViewSheetSetEntity;

            _viewSheetSetViewModel.OnPropertyChanged("ViewSheetSets");
        }
        NotifyModifiedChanged();
    }

    /// <summary>
    /// Renames the current entity in place and then re-sorts, since the new name can change its
    /// position.
    /// </summary>
    private void ButtonRename_Click(object sender, RoutedEventArgs e)
    {
        NewNameDlg dlg = new NewNameDlg(
            CurrentViewSheetSetEntity.Name,
            _viewSheetSetViewModel.ViewSheetSets.Where(vs => !vs.InSession).Select(vs => vs.Name).ToList(),
            isRename: true, null);

        if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
            CurrentViewSheetSetEntity.Name = dlg.NewName;
            _viewSheetSetViewModel.ViewSheetSets = new ObservableCollection<IViewSheetSetEntity>(
               _viewSheetSetViewModel.ViewSheetSets.OrderBy(view => view.Name)
               );

            _viewSheetSetViewModel.OnPropertyChanged("ViewSheetSets");
            // Raised so that bindings showing the current set's name refresh.
            _viewSheetSetViewModel.OnPropertyChanged("CurrentViewSheetSetEntity");

        }
        NotifyModifiedChanged();
    }

    /// <summary>
    /// Toggles the preview panel. On opening, a preview is shown only if exactly one view is
    /// active; otherwise the panel opens with its placeholder.
    /// </summary>
    private void ButtonPreview_Click(object sender, RoutedEventArgs e)
    {
        if (PreviewPanel.Visibility == Visibility.Visible)
        {
            TurnOffPreview();
            ButtonPreview.Content = Properties.Resources.STR_PreviewOff;
        }
        else
        {
            if (_viewSheetSetViewModel.PrintableViews.Count(v => v.Active) == 1)
            {
                TurnOnPreview(_viewSheetSetViewModel.PrintableViews.Single(v => v.Active));
            }
            else
            {
                TurnOnPreview(null);
            }
            ButtonPreview.Content = Properties.Resources.STR_PreviewOn;
        }
    }

    #endregion

    #region Preview Branch
    /// <summary>
    /// Reads the panel width before collapsing it, then moves the left edge right by that width and
    /// shrinks the window, so the opposite edge stays put. MinWidth is lowered before Width so the
    /// new width is not held back by the old minimum.
    /// </summary>
    private void TurnOffPreview()
    {
        SetPreviewHintText(Properties.Resources.STR_Label_NoPreview);

        mLabelNoPreviewHint.Visibility = Visibility.Visible;
        mImageNoPreview.Visibility = Visibility.Visible;
        mRectangleNoPreview.Visibility = Visibility.Visible;

        double width = PreviewPanel.ActualWidth;

        PreviewPanel.Visibility = Visibility.Collapsed;

        Window.Left += width;

        Window.MinWidth -= width;
        Window.Width -= width;
    }

    /// <summary>
    /// The same text is set as a wrapping tooltip so a hint cut off in the label can still be read
    /// in full.
    /// </summary>
    private void SetPreviewHintText(string previewHint)
    {
        mLabelPreviewHint.Text = previewHint;
        TextBlock tooltip = new TextBlock();
        tooltip.Text = previewHint;
        tooltip.TextWrapping = TextWrapping.Wrap;
        mLabelPreviewHint.ToolTip = tooltip;
    }

    /// <summary>
    /// The window is resized only when the panel was hidden, so repeated calls do not keep widening
    /// it. UpdateLayout makes ActualWidth valid right after the panel is made visible. Width grows
    /// before MinWidth so the minimum never exceeds the width. A null view only opens the panel.
    /// </summary>
    private void TurnOnPreview(ViewEntity? viewEntity)
    {
        if (PreviewPanel.Visibility != Visibility.Visible)
        {
            PreviewPanel.Visibility = Visibility.Visible;
            PreviewPanel.UpdateLayout();

            Window.Left -= PreviewPanel.ActualWidth;
            Window.Width += PreviewPanel.ActualWidth;
            Window.MinWidth += PreviewPanel.ActualWidth;
        }

        if (viewEntity != null)
        {
            mLabelNoPreviewHint.Visibility = Visibility.Hidden;
            mImageNoPreview.Visibility = Visibility.Hidden;
            mRectangleNoPreview.Visibility = Visibility.Hidden;

            SetPreviewHintText(string.Format(Properties.Resources.STR_Label_PreviewTemplate, viewEntity.ViewTitle));
            //Handle lags in the way user click preview button - wait until mPreviewContent is finished visibility
            Dispatcher.BeginInvoke(
                DispatcherPriority.ApplicationIdle,
                new Action(() =>
                {
                    UpdatePreviewContent(viewEntity.View.Id);
                }));
        }
    }

    /// <summary>
    /// Does nothing while the panel is hidden, so selection changes made with the preview off do
    /// not create preview controls.
    /// </summary>
    private void UpdatePreview(ViewEntity? viewEntity)
    {
        //We don't need to refresh when it's not activated - this happen when first creation
        if (PreviewPanel.Visibility == Visibility.Visible &&
            viewEntity != null)
        {
            mLabelNoPreviewHint.Visibility = Visibility.Hidden;
            mImageNoPreview.Visibility = Visibility.Hidden;
            mRectangleNoPreview.Visibility = Visibility.Hidden;

            SetPreviewHintText(string.Format(Properties.Resources.STR_Label_PreviewTemplate, viewEntity.ViewTitle));
            //Handle lags in the way user click preview button - wait until mPreviewContent is finished visibility
            Dispatcher.BeginInvoke(
                DispatcherPriority.ApplicationIdle,
                new Action(() =>
                {
                    UpdatePreviewContent(viewEntity.View.Id);
                }));
        }
    }

    /// <summary>
    /// The old control is always disposed first. If creating the new one throws, the exception is
    /// swallowed and the host is still made visible, but empty.
    /// </summary>
    private void UpdatePreviewContent(ElementId viewId)
    {
        DisposePreviewControl();

        try
        {
            PreviewControl viewControl = new PreviewControl(_doc, viewId);
            mPreviewContent.Child = viewControl;
            mPreviewContent.Visible = true;
        }
        catch (Exception)
        {
        }

        mWindowsFormsHost.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Hides the hosted control before disposing it and always leaves the host's Child null, so it
    /// is safe to call with no preview and again on close.
    /// </summary>
    private void DisposePreviewControl()
    {
        PreviewControl? pc = mPreviewContent.Child as PreviewControl;
        if (pc != null)
        {
            mPreviewContent.Visible = false;
            pc.Visibility = Visibility.Hidden;
            pc.Dispose();
        }

        mPreviewContent.Child = null;
    }

    /// <summary>
    /// Returns the panel to its placeholder state without changing the window size.
    /// </summary>
    private void ResetPreview()
    {
        DisposePreviewControl();
        SetPreviewHintText(Properties.Resources.STR_Label_NoPreview);
        mWindowsFormsHost.Visibility = Visibility.Hidden;
        mLabelNoPreviewHint.Visibility = Visibility.Visible;
        mImageNoPreview.Visibility = Visibility.Visible;
        mRectangleNoPreview.Visibility = Visibility.Visible;

        PreviewPanel.UpdateLayout();
    }
    #endregion

    /// <summary>
    /// Delegates the write to ViewSheetSetUtility. Only a committed transaction refreshes the bound
    /// properties and forces IsModified to false; any other status leaves the flag as it was.
    /// </summary>
    private TransactionStatus SaveViewSheetSets(bool isSavingToSettings)
    {
        var status = ViewSheetSetUtility.SaveViewSheetSets(_doc, _data, _viewSheetSetViewModel, _pendingForDel, isSavingToSettings);
        if (TransactionStatus.Committed == status)
        {
            _viewSheetSetViewModel.OnPropertyChanged("HideUnCheckedViews");
            _viewSheetSetViewModel.OnPropertyChanged("CurrentViewSheetSetEntity");
            this.NotifyModifiedChanged(false);
        }
        return status;
    }

    /// <summary>
    /// The save prompt appears only for a modified set that is not in-session. Yes saves with
    /// isSavingToSettings true, No with false, and Cancel or closing the prompt keeps this window
    /// open. Without a prompt it saves with true. The dialog closes whatever the save status.
    /// </summary>
    private void ButtonSelect_Click(object sender, RoutedEventArgs e)
    {
        bool isSavingOnSelect = true;
        if (!this.CurrentViewSheetSetEntity.InSession && this.IsModified)
        {
            TaskDialog dlg = new TaskDialog(Properties.Resources.STR_Saving_Dialog_Title)
            {
                MainInstruction = Properties.Resources.STR_Saving_Dialog_Instruction,
                CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No | TaskDialogCommonButtons.Cancel,
                AllowCancellation = true,
                DefaultButton = TaskDialogResult.Yes
            };
            TaskDialogResult result = dlg.Show();
            if (result != TaskDialogResult.Yes && result != TaskDialogResult.No)
            {
                return;
            }

            isSavingOnSelect = result == TaskDialogResult.Yes;
        }

        SaveViewSheetSets(isSavingOnSelect);

        this.DialogResult = true;
    }

    private void ButtonCancel_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
    }

    #region Search
    private void ButtonSearchClear_Click(object sender, RoutedEventArgs e)
    {
        ResetSearch();
    }

    /// <summary>
    /// Clearing the text raises TextChanged, which calls ResetSearch again; by then the box is
    /// already empty, so the second call raises no further event and the recursion stops.
    /// </summary>
    private void ResetSearch()
    {
        TextBoxSearchBox.Text = string.Empty;
        ButtonSearchClear.Visibility = Visibility.Hidden;
        ButtonSearchIcon.Visibility = Visibility.Visible;
        _viewSheetSetViewModel.SearchString = string.Empty;
    }
    #endregion

    /// <summary>
    /// When the list itself takes the keyboard focus, the focus goes on to the selected row, else the first visible one,
    /// so that the arrow keys move from there.
    /// </summary>
    private void ListViewOption_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        // Ignores focus that lands on a row, which also keeps row.Focus() below from re-entering
        // this logic.
        if (e.NewFocus != ListViewOption)
        {
            return;
        }
        object item = ListViewOption.SelectedItem ?? ListViewOption.Items.OfType<ViewEntity>().FirstOrDefault(v => v.Visible);
        // ContainerFromItem can return no ListViewItem when the row has no generated container;
        // the pattern match skips focusing in that case.
        if (item != null && ListViewOption.ItemContainerGenerator.ContainerFromItem(item) is ListViewItem row)
        {
            row.Focus();
        }
    }

    /// <summary>
    /// After a mouse selection, removes any rows hidden by the Visible flag so the selection only
    /// holds rows the user can see.
    /// </summary>
    private void ListViewOption_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        List<ViewEntity> toRemove = new List<ViewEntity>();
        foreach (ViewEntity item in ListViewOption.SelectedItems)
        {
            if (!item.Visible)
            {
                toRemove.Add(item);
            }
        }
        foreach (ViewEntity itemToRemove in toRemove)
        {
            ListViewOption.SelectedItems.Remove(itemToRemove);
        }
    }

    private void TextBoxSearchBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Whitespace-only text counts as empty and resets the search; other text is trimmed before
        // it reaches the view model.
        if (String.IsNullOrWhiteSpace(TextBoxSearchBox.Text))
        {
            ResetSearch();
            return;
        }
        else
        {
            ButtonSearchClear.Visibility = Visibility.Visible;
            ButtonSearchIcon.Visibility = Visibility.Hidden;
        }

        //refresh result by calling viewmodel
        _viewSheetSetViewModel.SearchString = TextBoxSearchBox.Text.Trim();
    }

    private void CheckBoxInFilterCombo_Checked(object sender, RoutedEventArgs e)
    {
        CheckBox? tb = sender as CheckBox;
        // The checkbox Tag carries a ViewFilterType whose integer value is the combo index. The
        // index is only assigned when it differs, so no redundant selection change is raised.
        if (tb != null && tb.Tag is ViewFilterType)
        {
            ViewFilterType type = (ViewFilterType)tb.Tag;
            int index = (int)type;
            if (ComboBoxFilter.SelectedIndex != index)
            {
                ComboBoxFilter.SelectedIndex = index;
            }
            _viewSheetSetViewModel.OnPropertyChanged("AllVisibleIncluded");
        }
    }

    private void OnClosed(object sender, EventArgs e)
    {
        DisposePreviewControl();
    }

    /// <summary>
    /// Reports a change when any deletion is pending, any newly created set exists, or the current
    /// set is modified; edits to other existing sets are not checked here.
    /// </summary>
    private bool HasModified()
    {
        ObservableCollection<IViewSheetSetEntity> entities = _viewSheetSetViewModel.ViewSheetSets;
        bool hasModified = _pendingForDel.Any()
            || entities.OfType<NewlyCreatedViewSheetSetEntity>().Any()
            || CurrentViewSheetSetEntity.IsModified;

        return hasModified;
    }

    /// <summary>
    /// Sets the flag directly, bypassing HasModified; used after a committed save.
    /// </summary>
    private void NotifyModifiedChanged(bool force)
    {
        IsModified = force;
    }

    private void NotifyModifiedChanged()
    {
        IsModified = HasModified();
    }

    private void ButtonSave_Click(object sender, RoutedEventArgs e)
    {
        // HideUnCheckedViews is set to true whatever the save result.
        SaveViewSheetSets(true);
        ViewModel.HideUnCheckedViews = true;
    }

    /// <summary>
    /// On OK, the header sort is cleared so the list shows the order produced by resortViews. The
    /// set counts as modified unless it is in-session, and unchecked views are hidden.
    /// </summary>
    private void ButtonEditPrintOrder_Click(object sender, RoutedEventArgs e)
    {
        SortViewSheetSetDlg dlg = new SortViewSheetSetDlg(CurrentViewSheetSetEntity, ActiveSheetSchema, ActiveViewSchema, AvailableSchemas, new SortViewSheetSetDlg.ViewIdsSortBySchemasSorter(_viewSheetSetViewModel.SortViewIdsBySchemas), _doc);
        dlg.Owner = this;
        if (dlg.ShowDialog() == true)
        {
            ListCollectionView dataView = CollectionViewSource.GetDefaultView(ListViewOption.ItemsSource) as ListCollectionView;

            dataView.SortDescriptions.Clear();
            dataView.CustomSort = null;

            _viewSheetSetViewModel.resortViews();
            this.IsModified = !this.CurrentViewSheetSetEntity.InSession;
            
            _viewSheetSetViewModel.HideUnCheckedViews = true;
        }
    }

    /// <summary>
    /// Opens the CHM help page for HelpContextId and reports the request as handled.
    /// </summary>
    protected override bool OnContextHelp()
    {
        ContextualHelp help = new ContextualHelp(ContextualHelpType.ChmFile, HelpContextId);
        help.Launch();
        return true;
    }

    /// <summary>
    /// Checks every visible view through the view model's AllVisibleIncluded setter.
    /// </summary>
    private void ButtonCheckAll_Click(object sender, RoutedEventArgs e)
    {
        _viewSheetSetViewModel.AllVisibleIncluded = true;
    }

    /// <summary>
    /// Unchecks every visible view through the same setter.
    /// </summary>
    private void ButtonCheckNone_Click(object sender, RoutedEventArgs e)
    {
        _viewSheetSetViewModel.AllVisibleIncluded = false;
    }
    /// <summary>
    /// Switching the selected set re-evaluates IsModified against the newly selected set.
    /// </summary>
    private void ViewSheetSetList_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        NotifyModifiedChanged();
    }
    private void ListViewOption_ColumnHeaderClicked(object sender, RoutedEventArgs e)
    {
        // Ignore clicks on extender columns and other unrelated clicks
        if (sender is ListView listView
            && e.OriginalSource is GridViewColumnHeader header
            && header.Column != null
            && header.Role == GridViewColumnHeaderRole.Normal)
        {
            // Sort listview based on header column
            ListCollectionView dataView = CollectionViewSource.GetDefaultView(listView.ItemsSource) as ListCollectionView;

            // Any previous sort is dropped, so only one column drives the order at a time.
            dataView.SortDescriptions.Clear();
            dataView.CustomSort = null;

            GridViewColumn column = header.Column;

            // SortBy names one property, or several joined by '+' that are all sorted in the same
            // direction; for example "A+B" sorts by A, then by B.
            string sortBy = ListViewColumn.GetSortBy(column);
            ListSortDirection sortByOrder = ListViewColumn.GetSortByOrder(column);

            if (!string.IsNullOrEmpty(sortBy))
            {
                // Check if we have a list of properties to sort by
                if (!sortBy.Contains('+'))
                {
                    dataView.SortDescriptions.Add(new SortDescription(sortBy, sortByOrder));
                }
                else
                {
                    string[] properties = sortBy.Split('+');
                    foreach (var prop in properties)
                        dataView.SortDescriptions.Add(new SortDescription(prop, sortByOrder));
                }
            }
            else
            {
                // A column without SortBy is sorted by each item's position in PrintableViews,
                // reversed when the direction is descending.
                IndexOfComparer comparer = new IndexOfComparer(ViewModel.PrintableViews, sortByOrder == ListSortDirection.Descending);
                dataView.CustomSort = comparer;
            }
            dataView.Refresh();

            //toggle the order for the next click
            ListViewColumn.SetSortByOrder(column, sortByOrder == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending);
        }
    }
}
