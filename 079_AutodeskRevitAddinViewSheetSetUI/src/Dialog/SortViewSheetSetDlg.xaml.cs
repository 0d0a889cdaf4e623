/*
 * Lets the user choose how a view sheet set's views are ordered and writes that choice back to the
 * set on OK. There are three modes: manual drag and drop, by sheet number, or by a sheet and a
 * view browser organization schema. The constructor derives the starting mode from the entity's
 * stored settings, fills the two schema combo boxes and loads the views into SortedViews. Only
 * after that does it subscribe the change handlers, so its own initial selections trigger no
 * sorting. Radio button and combo box changes re-sort SortedViews through the caller-supplied
 * sorter and recompute IsModified against the entity's stored state. Drops in manual mode also
 * recompute IsModified.
 */
using Autodesk.Revit.Addin.ViewSheetSetUI.Controller;
using Autodesk.Revit.Addin.ViewSheetSetUI.Model;
using Autodesk.Revit.Addin.ViewSheetSetUI.Properties;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.UI.Windows;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.Revit.Addin.ViewSheetSetUI.Dialog
{
    /// <summary>
    /// SortViewSheetSetDlg.xaml 的交互逻辑
    /// </summary>
    public partial class SortViewSheetSetDlg : ChildWindow
    {
      #region Constants and data fields

      /// <summary>
      /// Serves both as the source of the initial state and as the target OnOK writes to;
      /// InitialOrderByMode reads it live each time it is called.
      /// </summary>
      private IViewSheetSetEntity _viewSheetSetEntity;
      private ListBoxDragDropManager _dragDropManager;

      /// <summary>
      /// Receives the current view ids plus two schema ids; the returned list may contain only ids
      /// from the input, because UpdateSortedViews looks each one up in a dictionary built from
      /// SortedViews.
      /// </summary>
      public delegate IList<ElementId> ViewIdsSortBySchemasSorter(IList<ElementId> viewIdsToSort, ElementId sortBySheetSchemaId, ElementId sortByViewSchemaId);
      /// <summary>
      /// May be null, in which case mode and schema changes leave the view order as it is.
      /// </summary>
      private ViewIdsSortBySchemasSorter _sorter;

      public static readonly DependencyProperty SchemaComboBoxesVisibilityProperty =
          DependencyProperty.Register("SchemaComboBoxesVisibility", typeof(Visibility), typeof(SortViewSheetSetDlg));

      public static readonly DependencyProperty OrderByModeInstructionTextProperty =
          DependencyProperty.Register("OrderByModeInstructionText", typeof(string), typeof(SortViewSheetSetDlg));

      /// <summary>
      /// True when any of mode, schema ids or view order differs from what the entity holds.
      /// </summary>
      public static readonly DependencyProperty IsModifiedProperty =
          DependencyProperty.Register("IsModified", typeof(bool), typeof(SortViewSheetSetDlg));

      #endregion

      #region Properties

      public Visibility SchemaComboBoxesVisibility
      {
        get
        {
          return (Visibility)GetValue(SchemaComboBoxesVisibilityProperty);
        }
        set
        {
          SetValue(SchemaComboBoxesVisibilityProperty, value);
        }
      }

      public string OrderByModeInstructionText
      {
        get
        {
          return (string)GetValue(OrderByModeInstructionTextProperty);
        }
        set
        {
          SetValue(OrderByModeInstructionTextProperty, value);
        }
      }

      public bool IsModified
      {
        get
        {
          return (bool)GetValue(IsModifiedProperty);
        }
        set
        {
          SetValue(IsModifiedProperty, value);
        }
      }

      /// <summary>
      /// A stored auto-sort with at least one valid schema id is Schema, for example a valid
      /// SheetSchemaId with an invalid ViewSchemaId; auto-sort with both ids invalid is
      /// SheetNumber; no auto-sort is Manual.
      /// </summary>
      public OrderByMode InitialOrderByMode
      {
        get
        {
          if (_viewSheetSetEntity.IsAutoSort)
          {
            if (_viewSheetSetEntity.SheetSchemaId != ElementId.InvalidElementId ||
                _viewSheetSetEntity.ViewSchemaId != ElementId.InvalidElementId)
            {
              return OrderByMode.Schema;
            }
            return OrderByMode.SheetNumber;
          }
          return OrderByMode.Manual;
        }
      }

      public BrowserOrganization SelectedSheetSchema
      {
        get
        {
          // Null when nothing is selected; callers replace null with InvalidElementId.
          return (cmbSheetSortBy.SelectedItem as ComboBoxItem)?.Tag as BrowserOrganization;
        }
      }

      public BrowserOrganization SelectedViewSchema
      {
        get
        {
          return (cmbViewSortBy.SelectedItem as ComboBoxItem)?.Tag as BrowserOrganization;
        }
      }

      /// <summary>
      /// Starts equal to InitialOrderByMode and afterwards changes only in OnOrderByModeChanged.
      /// </summary>
      public OrderByMode SelectedOrderByMode { get; private set; }

      /// <summary>
      /// Indexed by SelectedOrderByMode, so it needs an entry for each of the three modes the radio
      /// buttons can select.
      /// </summary>
      public static Dictionary<OrderByMode, string> OrderByModeInstructionTextMap = new Dictionary<OrderByMode, string>
      {
        { OrderByMode.Manual, Properties.Resources.STR_SortVSSDlg_Instruction_Manual },
        { OrderByMode.Schema, Properties.Resources.STR_SortVSSDlg_Instruction_Schema },
        { OrderByMode.SheetNumber, Properties.Resources.STR_SortVSSDlg_Instruction_SheetNumber },
      };

      #endregion

      #region Events

      /// <summary>
      /// UpdateSortedViews rebuilds it in place, and OnOK saves its order as the set's view order.
      /// </summary>
      public ObservableCollection<ViewEntity> SortedViews { get; private set; }
      public const string HelpContextId = "HID_EDIT_PRINT_ORDER";

      #endregion

      #region Constructs and Inits

      /// <summary>
      /// Parameterized constructor.
      /// </summary>
      public SortViewSheetSetDlg(IViewSheetSetEntity viewSheetSetEntity,
          BrowserOrganization defaultSheetSchema,
          BrowserOrganization defaultViewSchema,
          IEnumerable<BrowserOrganization> schemas,
          ViewIdsSortBySchemasSorter sorter,
          Document document)
      {
        _viewSheetSetEntity = viewSheetSetEntity;
        _sorter = sorter;
        InitializeComponent();

        // Drag reordering is enabled only when the dialog opens in manual mode, and is toggled
        // again on every mode change.
        _dragDropManager = new ListBoxDragDropManager(listView);
        _dragDropManager.PostDrop += OnDropped;
        _dragDropManager.Enabled = InitialOrderByMode == OrderByMode.Manual;

        // Sets the title to include the view sheet set name
        Title = string.Format(Properties.Resources.STR_SortVSSDlg_Title_Template, _viewSheetSetEntity.Name);

        // Stored schemas are preselected only when the stored mode is Schema; otherwise the
        // caller's defaults are preselected, so their Id is read and the defaults must not be null
        // in that case.
        ElementId selectedSheetSchemaId = (InitialOrderByMode == OrderByMode.Schema) ? _viewSheetSetEntity.SheetSchemaId : defaultSheetSchema.Id;
        ElementId selectedViewSchemaId = (InitialOrderByMode == OrderByMode.Schema) ? _viewSheetSetEntity.ViewSchemaId : defaultViewSchema.Id;

        // Name order fills both combos alphabetically; schemas of any other type are skipped, and
        // if no id matches, that combo has no selection.
        foreach (BrowserOrganization schema in schemas.OrderBy(s => s.Name))
        {
          switch (schema.Type)
          {
            case BrowserOrganizationType.Sheets:
              cmbSheetSortBy.Items.Add(new ComboBoxItem
              {
                Content = schema.Name,
                Tag = schema,
                IsSelected = schema.Id == selectedSheetSchemaId
              });
              break;
            case BrowserOrganizationType.Views:
              cmbViewSortBy.Items.Add(new ComboBoxItem
              {
                Content = schema.Name,
                Tag = schema,
                IsSelected = schema.Id == selectedViewSchemaId
              });
              break;
          }
        }
        // Must be set before UpdateOrderBySelection, which checks the radio buttons from it.
        SelectedOrderByMode = InitialOrderByMode;

        // The tags let OnOrderByModeChanged map whichever button was checked to its mode.
        rdoBrowserOrganization.Tag = OrderByMode.Schema;
        rdoSheetNumber.Tag = OrderByMode.SheetNumber;
        rdoManual.Tag = OrderByMode.Manual;

        // Runs before the Checked handlers are attached, so checking the initial button does not
        // re-sort.
        UpdateOrderBySelection();
        UpdateSchemaComboBoxesVisibility();
        OrderByModeInstructionText = OrderByModeInstructionTextMap[SelectedOrderByMode];
        listView.Cursor = (SelectedOrderByMode == OrderByMode.Manual) ? System.Windows.Input.Cursors.Hand : System.Windows.Input.Cursors.Arrow;

        // Ids that do not resolve to a View are dropped, and a null ViewIds gives an empty list.
        SortedViews = new ObservableCollection<ViewEntity>(
            (_viewSheetSetEntity.ViewIds ?? Enumerable.Empty<ElementId>()).Select(id => document.GetElement(id) as View).Where(view => view != null).Select(view => new ViewEntity(view)));

        // Starts unmodified; only the handlers recompute this afterwards.
        IsModified = false;
        cmbSheetSortBy.SelectionChanged += OnAutoSortSchemaChanged;
        cmbViewSortBy.SelectionChanged += OnAutoSortSchemaChanged;
        rdoBrowserOrganization.Checked += OnOrderByModeChanged;
        rdoSheetNumber.Checked += OnOrderByModeChanged;
        rdoManual.Checked += OnOrderByModeChanged;
      }

      #endregion

      private void UpdateOrderBySelection()
      {
        rdoBrowserOrganization.IsChecked = (SelectedOrderByMode == OrderByMode.Schema);
        rdoSheetNumber.IsChecked = (OrderByMode.SheetNumber == SelectedOrderByMode);
        rdoManual.IsChecked = (OrderByMode.Manual == SelectedOrderByMode);
      }

      private void OnOrderByModeChanged(object sender, RoutedEventArgs e)
      {
        // Acts only when the checked button's mode differs from the current one; the cast relies
        // on this handler being attached only to the three tagged radio buttons.
        if (SelectedOrderByMode != (OrderByMode)((RadioButton)e.Source).Tag)
        {
          SelectedOrderByMode = (OrderByMode)((RadioButton)e.Source).Tag;
          UpdateSchemaComboBoxesVisibility();
          OrderByModeInstructionText = OrderByModeInstructionTextMap[SelectedOrderByMode];
          listView.Cursor = (SelectedOrderByMode == OrderByMode.Manual) ? System.Windows.Input.Cursors.Hand : System.Windows.Input.Cursors.Arrow;

          // Sorting comes before UpdateModified so the comparison sees the new order.
          UpdateSortedViews();
          UpdateModified();
          _dragDropManager.Enabled = SelectedOrderByMode == OrderByMode.Manual;
        }
      }

      private void UpdateSortedViews()
      {
        if (_sorter == null)
        {
          return;
        }
        
        ElementId sortBySheetSchemaId = ElementId.InvalidElementId;
        ElementId sortByViewSchemaId = ElementId.InvalidElementId;

        // SheetNumber keeps both ids as InvalidElementId, while Manual returns early and keeps the
        // current order untouched.
        switch (SelectedOrderByMode)
        {
          case OrderByMode.Manual:
            return;
          case OrderByMode.Schema:
            sortBySheetSchemaId = SelectedSheetSchema?.Id ?? ElementId.InvalidElementId;
            sortByViewSchemaId = SelectedViewSchema?.Id ?? ElementId.InvalidElementId;
            break;
        }

        // ToDictionary throws if two entries share a view id, so SortedViews must hold each view
        // once.
        Dictionary<ElementId, ViewEntity> keyedEntities = SortedViews.ToDictionary(entity => entity.View.Id, entity => entity);
        List<ElementId> viewIdsToSort = keyedEntities.Keys.ToList();
        IList<ElementId> sortedViewIds = _sorter(viewIdsToSort, sortBySheetSchemaId, sortByViewSchemaId);

        // The collection is cleared and refilled rather than replaced, so holders of SortedViews
        // see the new order; an id absent from the dictionary throws, and an id the sorter omits
        // drops that view.
        SortedViews.Clear();
        foreach (ElementId sortedViewId in sortedViewIds)
        {
          SortedViews.Add(keyedEntities[sortedViewId]);
        }
      }

      private void OnDropped(object sender, DragEventArgs e)
      {
        // Every entity is touched after a drop, not only the moved one.
        foreach (ViewEntity view in SortedViews)
        {
          view.Touch();
        }

        UpdateModified();
      }

      private void UpdateModified()
      {
        // False only when all four match: mode, sheet schema id, view schema id (an empty
        // selection counts as InvalidElementId) and the view id sequence in order; a null stored
        // ViewIds compares as empty.
        IsModified = !(SelectedOrderByMode == InitialOrderByMode &&
                       (SelectedSheetSchema?.Id ?? ElementId.InvalidElementId) == _viewSheetSetEntity.SheetSchemaId &&
                       (SelectedViewSchema?.Id ?? ElementId.InvalidElementId) == _viewSheetSetEntity.ViewSchemaId &&
                       SortedViews.Select(entity => entity.Id).SequenceEqual(_viewSheetSetEntity.ViewIds ?? Enumerable.Empty<ElementId>()));
      }

      private void UpdateSchemaComboBoxesVisibility()
      {
        // Hidden rather than Collapsed, so the combos keep their layout space when not in Schema
        // mode.
        SchemaComboBoxesVisibility = (SelectedOrderByMode == OrderByMode.Schema) ? Visibility.Visible : Visibility.Hidden;
      }

      /// <summary>
      /// Call the "HID_EDIT_PRINT_ORDER" help page.
      /// </summary>
      protected override bool OnContextHelp()
      {
        ContextualHelp contextualHelp = new ContextualHelp(ContextualHelpType.ContextId, HelpContextId);
        contextualHelp.Launch();
        return true;
      }

      /// <summary>
      /// Event that is invoked when the AutoSortSchema changes.
      /// </summary>
      /// <param name="sender">The event sender.</param>
      /// <param name="e">The event arguments.</param>
      private void OnAutoSortSchemaChanged(object sender, SelectionChangedEventArgs e)
      {
        // Fires even when the combos are hidden; in SheetNumber mode the re-sort ignores the
        // selections, and in Manual mode it does not sort.
        UpdateSortedViews();
        UpdateModified();
      }

      private void OnOK(object sender, RoutedEventArgs e)
      {
        // Manual and SheetNumber both clear the schema ids and differ only in IsAutoSort, which is
        // how InitialOrderByMode tells them apart on reopening; Schema mode with both combos empty
        // stores two invalid ids and so reopens as SheetNumber.
        switch (SelectedOrderByMode)
        {
          case OrderByMode.Manual:
            _viewSheetSetEntity.IsAutoSort = false;
            _viewSheetSetEntity.SheetSchemaId = ElementId.InvalidElementId;
            _viewSheetSetEntity.ViewSchemaId = ElementId.InvalidElementId;
            break;
          case OrderByMode.Schema:
            _viewSheetSetEntity.IsAutoSort = true;
            _viewSheetSetEntity.SheetSchemaId = SelectedSheetSchema?.Id ?? ElementId.InvalidElementId;
            _viewSheetSetEntity.ViewSchemaId = SelectedViewSchema?.Id ?? ElementId.InvalidElementId;
            break;
          case OrderByMode.SheetNumber:
            _viewSheetSetEntity.IsAutoSort = true;
            _viewSheetSetEntity.SheetSchemaId = ElementId.InvalidElementId;
            _viewSheetSetEntity.ViewSchemaId = ElementId.InvalidElementId;
            break;
        }
        // The displayed order is saved in every mode, including the auto-sort ones.
        _viewSheetSetEntity.ViewIds = SortedViews.Select(entity => entity.Id).ToList();

        // Reports acceptance to the caller, which then reads the updated entity.
        DialogResult = true;
      }
    }
}
