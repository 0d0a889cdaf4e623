/*
 * Shows the document's advanced numbering schema settings as an editable list of templates in a
 * child window of the Revit main window, and writes the whole list back in one transaction. The
 * constructor loads the settings into NumberingTemplatesDataSource, keeps copies in _previousState
 * and wires the buttons. The per-template handlers open modal sub-dialogs and write the results
 * onto the template found by name. The editing handlers then call CheckIfChangedAndEnableApply,
 * which compares the live list with the copies to enable Apply. OK and Apply both go through
 * ApplySettings; Apply also reloads from the document and takes the copies again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Autodesk.UI.Windows;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using NumberingUI.Properties;
using Visibility = System.Windows.Visibility;

namespace  Autodesk.NumberingUI.GUI {

  /// <summary>
  /// Interaction logic for NumberingDialog.xaml
  /// </summary>
  public partial class NumberingDialog : ChildWindow
  {

    /// <summary>
    /// Bound to the template list, whose default view filters it by the search box; the order of
    /// this collection is the display order and is kept in step with each template's Priority.
    /// </summary>
    public ObservableCollection<NumberingTemplateInfo> NumberingTemplatesDataSource { get; set; } = new ObservableCollection<NumberingTemplateInfo>();

    /// <summary>
    /// Copies of the templates as they were when the dialog opened or after the last successful
    /// Apply; the Apply button stays disabled while the live list matches these copies position by
    /// position.
    /// </summary>
    private List<NumberingTemplateInfo> _previousState { get; set; } = new List<NumberingTemplateInfo>();

    private readonly Document Document;
    private readonly UIApplication  UIApplication;
    /// <summary>
    /// Used as the owner handle for every sub-dialog this window opens, so they stack above the
    /// Revit main window.
    /// </summary>
    private readonly IntPtr MainWindowHandle;

    public NumberingDialog(UIApplication app, Document document, string selectedTemplate = null)
    {
      // Filling the collection before InitializeComponent works because FillDataFromDocument only
      // touches the collection, not any control; the bindings then see a populated list when they
      // are created.
      this.FillDataFromDocument(document);
      this.MainWindowHandle = app.MainWindowHandle;
      SetParent(this.MainWindowHandle);
      this.Document = document;
      this.UIApplication = app;

      InitializeComponent();

      // The window and the list control both bind against this instance, so XAML paths resolve to
      // NumberingTemplatesDataSource and the other public members here.
      this.DataContext = this;
      this.MainDiagNumberingTemplates.DataContext = this;

      this.MainDiagOkButton.Click += OkButton_Click;
      this.MainDiagCancelButton.Click += CancelButton_Click;
      this.MainDiagApplyButton.Click += ApplyButon_Click;
      this.MainDiagMoveUpButton.Click += UpButton_Click;
      this.MainDiagMoveDownButton.Click += DownButton_Click;
      this.MainDiagNewButton.Click += NewButton_Click;
      this.MainDiagDeleteButton.Click += DeleteButton_Click;

      // The default view is the one the list control displays, so attaching the filter here makes
      // every Refresh on it re-run FilterNumberingTemplatesInterface.
      var view = (CollectionView)CollectionViewSource.GetDefaultView(NumberingTemplatesDataSource);
      view.Filter = FilterNumberingTemplatesInterface;

      //Select the first element, if an element exists.
      if (NumberingTemplatesDataSource.Count != 0)
        MainDiagNumberingTemplates.SelectedIndex = 0;

      // Creates a separate list that won't update with changes made by the user. 
      // It is used to compare the original starting values to the new values set by the user to 
      // determine if the apply button should be enabled.
      foreach (var template in NumberingTemplatesDataSource)
        this._previousState.Add(template.MakeInterfaceCopy());

      // A named template requested by the caller replaces the first-item selection; the copies in
      // _previousState were taken above, so this selection change doesn't affect the Apply
      // comparison.
      if (selectedTemplate != null)
        MainDiagNumberingTemplates.SelectedIndex = NumberingTemplatesDataSource.IndexOf(NumberingTemplatesDataSource.First(n => n.Name == selectedTemplate));
    }


    /// <summary>
    /// View filter: with an empty search box every item is shown, otherwise a template is shown
    /// when the text appears, ignoring case, anywhere in its Name or Scopes. For example "wall"
    /// matches a template named "Walls L1". Items that aren't templates are shown only while the
    /// search box is empty.
    /// </summary>
    private bool FilterNumberingTemplatesInterface(object item)
    {
      var searchString = this.MainDiagSearchBox.Text;
      if (item is NumberingTemplateInfo)
      {
        var information = item as NumberingTemplateInfo;
        if (string.IsNullOrEmpty(searchString))
          return true;
        return information.Name.IndexOf(searchString, StringComparison.OrdinalIgnoreCase) >= 0 ||
                information.Scopes.IndexOf(searchString, StringComparison.OrdinalIgnoreCase) >= 0;
      }
      else
      {
        if (string.IsNullOrEmpty(searchString))
          return true;
        return false;
      }
    }

    /// <summary>
    /// Handles a change in the search text.
    /// </summary>
    ///<param name="sender">The source of the event.</param>
    ///<param name="e">Shows how an event has changed.</param>
    private void MainDiagSearchBox_TextChanged(object sender, TextChangedEventArgs e)
    {
      // Re-runs the filter over the whole view, then selects the first item that is still visible,
      // since SelectedIndex counts positions in the filtered view.
      CollectionViewSource.GetDefaultView(NumberingTemplatesDataSource).Refresh();
      MainDiagNumberingTemplates.SelectedIndex = 0;
    }

    /// <summary>
    /// Handles a click on the delete button.
    /// </summary>
    ///<param name="sender">The source of the event.</param>
    ///<param name="e">Shows how an event has changed.</param>
    private void DeleteButton_Click(object sender, RoutedEventArgs e)
    {
      // The position is taken before removal so the selection can stay at the same slot, now
      // holding the item that followed the deleted one.
      int selectedIndex = MainDiagNumberingTemplates.SelectedIndex;

      NumberingTemplatesDataSource.RemoveAt(NumberingTemplatesDataSource.IndexOf(MainDiagNumberingTemplates.SelectedItem as NumberingTemplateInfo));

      // When the last item was deleted the old slot no longer exists, so the selection moves to
      // the new last item; with the list now empty this becomes -1, meaning no selection.
      if (selectedIndex > NumberingTemplatesDataSource.Count - 1)
        MainDiagNumberingTemplates.SelectedIndex = NumberingTemplatesDataSource.Count - 1;
      else
        MainDiagNumberingTemplates.SelectedIndex = selectedIndex;

      this.CheckIfChangedAndEnableApply();

    }

    /// <summary>
    /// Gives a new template a priority one above the highest present, e.g. priorities 0, 4 and 2
    /// give 5. An empty list gives 0. Because the running maximum starts at 0, a list holding only
    /// negative priorities gives 1.
    /// </summary>
    private int ComputePriority()
    {
      if (NumberingTemplatesDataSource.Count == 0)
        return 0;
      else
      {
        var maxPriority = 0;
        foreach (var template in NumberingTemplatesDataSource)
        {
          if (maxPriority < template.Priority)
            maxPriority = template.Priority;
        }

        return maxPriority + 1;
      }
    }

    /// <summary>
    /// Current template names, handed to the naming dialog so it can refuse a name already in use;
    /// the handlers find templates by name, so names must stay unique.
    /// </summary>
    private List<string> GetTakenNames()
    {
      var takenNames = new List<string>();
      foreach (var item in this.NumberingTemplatesDataSource)
        takenNames.Add(item.Name);

      return takenNames;
    }

    /// <summary>
    /// Handles a click on the new button.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">Shows how an event has changed.</param>
    private void NewButton_Click(object sender, RoutedEventArgs e)
    {
      // A new template needs a name first, then a scope; cancelling either dialog leaves the list
      // unchanged and skips the Apply check.
      var prt = new NamingDialog(this.MainWindowHandle, "", Resource1.String_NamingDialogTitleNew, true, this.GetTakenNames());
      var prtResult = prt.ShowDialog();
      if (prtResult != null)
        if (prtResult.Value)
        {
          // The scope dialog starts with no categories and no output parameter because nothing
          // exists yet for this template.
          var scopeDialog = new ScopeDialog(this.MainWindowHandle, this.Document, this.UIApplication, new List<BuiltInCategory>(), null);
          var scopeDialogRes = scopeDialog.ShowDialog();
          if (scopeDialogRes != null)
            if (scopeDialogRes.Value)
            {
              var categories = scopeDialog.GetCheckedCategories();
              // A null schema marks the template as not yet saved to the document. It starts with
              // empty matching and partitioning lists, is enabled, and is placed after every
              // existing template by ComputePriority.
              var newInteractionTemplate = new NumberingTemplateInfo(this.Document, null, prt.NewName,
              categories, scopeDialog.NumberingOutputParameter.Parameter, new List<NumberingParameter>() { }, new List<NumberingParameter>() { },
              enabled: true, priority: this.ComputePriority(), matchGeometry: false, useBuiltInMatchingForCategories: Utilities.HasBuiltInDescriptors(categories));

              // Appended at the end, which agrees with its priority being the highest, then
              // selected.
              this.NumberingTemplatesDataSource.Add(newInteractionTemplate);
              MainDiagNumberingTemplates.SelectedIndex = NumberingTemplatesDataSource.Count - 1;
              this.CheckIfChangedAndEnableApply();
            }
        }
    }

    /// <summary>
    /// Handles a click on the copy button.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">Shows how an event has changed.</param>
    private void CopyButton_Click(object sender, RoutedEventArgs e)
    {
      // The button's CommandParameter carries the template name; the lookup by name relies on
      // names being unique.
      var info = ((Button)sender).CommandParameter.ToString();
      var templateToCopy = this.NumberingTemplatesDataSource.FirstOrDefault(n => n.Name == info.ToString());

      if (templateToCopy == null)
        return;

      // The copy is made before asking for a name, so cancelling the naming dialog simply discards
      // it.
      var x = templateToCopy.MakeInterfaceCopy();

      var prt = new NamingDialog(this.MainWindowHandle, "", Resource1.String_NamingDialogTitleNew, true, this.GetTakenNames());
      var prtResult = prt.ShowDialog();
      if (prtResult != null)
        if (prtResult.Value)
        {
          x.Name = prt.NewName;

          // The copy goes directly after its source, and InsertTemplateAtIndex raises priorities
          // from that slot onward to keep display order and priority order in step.
          this.InsertTemplateAtIndex(x, this.NumberingTemplatesDataSource.IndexOf(templateToCopy) + 1);
          this.CheckIfChangedAndEnableApply();
        }
    }

    private void NavigateNamingButton_Click(object sender, RoutedEventArgs e)
    {
      var info = ((Button)sender).CommandParameter.ToString();
      var template = NumberingTemplatesDataSource.FirstOrDefault(n => n.Name == info.ToString());

      if (template == null)
        return;
      // Rename mode passes the current name as the starting text; the dialog also receives the
      // taken names, which include this template's own name.
      var dialog = new NamingDialog(this.MainWindowHandle, template.Name, Resource1.String_NamingDialogTitleRename, false, this.GetTakenNames());
      var prtResult = dialog.ShowDialog();
      if (prtResult != null)
        if (prtResult.Value)
        {
          template.Name = dialog.NewName;
        }
      // Runs whether or not the rename was confirmed, so the Apply button and the selected
      // template's status are refreshed either way.
      this.CheckIfChangedAndEnableApply();
    }

    private void NavigateScopesButton_Click(object sender, RoutedEventArgs e)
    {
      var info = ((Button)sender).CommandParameter.ToString();
      var template = NumberingTemplatesDataSource.FirstOrDefault(n => n.Name == info.ToString());

      if (template == null)
        return;

      // The scope dialog opens on the template's current categories and output parameter.
      var scopeDialog = new ScopeDialog(this.MainWindowHandle, this.Document, this.UIApplication, template.Categories, template._NumberingOutputParameter);
      var nameWindowRes = scopeDialog.ShowDialog();
      if (nameWindowRes != null)
        if (nameWindowRes.Value)
        {
          template.NumberingOutputParameter = scopeDialog.NumberingOutputParameter.Parameter;
          template.Categories = scopeDialog.GetCheckedCategories();
          // Built-in matching is recomputed from the newly checked categories, replacing any
          // earlier per-category choice made in the matching dialog.
          template.UseBuiltInMatchingForCategories = Utilities.HasBuiltInDescriptors(scopeDialog.GetCheckedCategories());
          // Refreshed because the category change can alter the Scopes text that the filter
          // searches.
          CollectionViewSource.GetDefaultView(this.NumberingTemplatesDataSource).Refresh();

          // These are the template's own lists, not copies, so RemoveAll below already changes the
          // template's matching and partitioning rules.
          List<NumberingParameter> updatedMatching = template._matchingParameters;
          List<NumberingParameter> updatedPartitioning = template._partitioningParameters;
          // An instance parameter that is now the numbering output can't also be used to match or
          // partition elements, so any such entry is removed. The counts say which lists lost it:
          // for example 1 and 0 means only the matching list changed.
          int previousMatchingCount = updatedMatching.RemoveAll(p => p.ParameterId == scopeDialog.NumberingOutputParameter.Parameter.ParameterId && p.NumberingParameterType == NumberingParameterType.Instance);
          int previousPartitioningCount = updatedPartitioning.RemoveAll(p => p.ParameterId == scopeDialog.NumberingOutputParameter.Parameter.ParameterId && p.NumberingParameterType == NumberingParameterType.Instance);
          if (previousMatchingCount > 0 || previousPartitioningCount > 0)
          {
            TaskDialog warning = new TaskDialog(Resource1.String_GenericWarning);
            warning.TitleAutoPrefix = false;
            string targets = "";
            // Picks the resource text naming the lists that were changed: both, matching only, or
            // partitioning only.
            if (previousMatchingCount > 0 && previousPartitioningCount > 0)
              targets = Resource1.String_NumberingDialogTargetMatchingPartitioning;
            else if (previousMatchingCount > 0)
              targets = Resource1.String_NumberingDialogTargetMatching;
            else if (previousPartitioningCount > 0)
              targets = Resource1.String_NumberingDialogTargetPartitioning;
            // Written back through the public setters only when something was removed, which
            // passes the trimmed lists through the same path the dialogs use.
            template.MatchingParameters = updatedMatching.Select(n => (object)n).ToList();
            template.PartitioningParameters = updatedPartitioning.Select(n => (object)n).ToList();

            // The warning names the output parameter in its document-readable form together with
            // the affected lists.
            warning.MainInstruction = String.Format(Resource1.String_NumberingDialogWarningMI, scopeDialog.NumberingOutputParameter.Parameter.ParameterToString(this.Document), targets);
            warning.MainContent = String.Format(Resource1.String_NumberingDialogWarningMC, scopeDialog.NumberingOutputParameter.Parameter.ParameterToString(this.Document), targets);
            warning.Show();
          }
        }
      this.CheckIfChangedAndEnableApply();
    }

    private void NavigateMatchingButton_Click(object sender, RoutedEventArgs e)
    {
      var info = ((Button)sender).CommandParameter.ToString();
      var template = NumberingTemplatesDataSource.FirstOrDefault(n => n.Name == info.ToString());

      if (template == null)
        return;


      // Title, description and label texts that make the shared rule dialog present matching
      // rules.
      var description = new ParametricRuleStringDetails(Resource1.ElementMatchingRulesTitle, Resource1.String_ElementMatchingRulesDescription, Resource1.String_GenericMatching);

      // Both flags are true here, unlike the partitioning dialog; the dialog also receives the
      // geometry and built-in matching settings so it can edit them too.
      var paramDialog = new ParametricRuleDialog(this.MainWindowHandle, description, true, true, this.Document, template?._matchingParameters, template.MatchGeometry,
        template.UseBuiltInMatchingForCategories, template?.Categories);
      var nameWindowRes = paramDialog.ShowDialog();
      if (nameWindowRes != null)
        if (nameWindowRes.Value)
        {
          // Stored as a list of objects, the form the MatchingParameters setter takes; the
          // dialog's entries are unwrapped to their parameters first.
          template.MatchingParameters = paramDialog.SelectedParameters.Select(
            paramInfo => (object)paramInfo.Parameter).ToList();
          template.MatchGeometry = paramDialog.MatchGeometry;
          template.UseBuiltInMatchingForCategories = paramDialog.UseBuiltInMatchingForCategories;
        }

      this.CheckIfChangedAndEnableApply();
    }



    private void NavigateFormattingButton_Click(object sender, RoutedEventArgs e)
    {
      var info = ((Button)sender).CommandParameter.ToString();
      var template = NumberingTemplatesDataSource.FirstOrDefault(n => n.Name == info.ToString());

      if (template == null)
        return;

      // The formatting dialog receives the template itself as well as its categories, current
      // formatting parameters and minimum digit count.
      var formattingDialog = new FormattingDialog(this.MainWindowHandle, this.Document, template, template.Categories, template.FormattingParameters, template.MinimumNumberOfDigits);

      var formattingResult = formattingDialog.ShowDialog();

      if (formattingResult != null)
      {
        if (formattingResult.Value)
        {
          // Each of the five formatting values is written only when the dialog returns true; a
          // cancel keeps them all unchanged.
          template.FormattingParameters = formattingDialog.SelectedFormattingParameters.ToList();
          template.MinimumNumberOfDigits = formattingDialog.MinimumNumberOfDigits;
          template.AsCharacters = formattingDialog.AsCharacters;
          template.FirstNumberFormattingOption = formattingDialog.SelectedFirstNumberFormattingOption;
          template.UppercaseCharacters = formattingDialog.UppercaseCharacters;
        }
      }
      this.CheckIfChangedAndEnableApply();
    }

    /// <summary>
    /// Handles a click on the Numbering dialog button.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">Shows how an event has changed.</param>
    private void NavigateNumberSequence_Click(object sender, RoutedEventArgs e)
    {
      // The current selection is saved and set back after reading the clicked button's
      // CommandParameter, so the list keeps the same selected row.
      var previousIndex = MainDiagNumberingTemplates.SelectedIndex;
      var info = ((Button)sender).CommandParameter.ToString();
      this.MainDiagNumberingTemplates.SelectedIndex = previousIndex;
      var template = NumberingTemplatesDataSource.FirstOrDefault(n => n.Name == info.ToString());
      if (template == null) return;
      // The group gathers whatever transactions the sequence dialog commits against the document.
      using (TransactionGroup tg = new TransactionGroup(Document, Resource1.UpdateTemplateTransaction))
      {
        tg.Start();
        NumberSequenceDialog numberSequenceDialog = new NumberSequenceDialog(this.MainWindowHandle, this.UIApplication, Document, template.GetNumberingSchema(),true);
        numberSequenceDialog.ShowDialog();
// Assimilate merges those transactions into a single undoable entry named by
// UpdateTemplateTransaction; it is called whatever the dialog returned.
tg.Assimilate();
        tg.Dispose();
      }
      
      this.CheckIfChangedAndEnableApply();
    }

    /// <summary>
    /// Handles a click on the partition button.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">Shows how an event has changed.</param>
    private void NavigatePartitionsButton_Click(object sender, RoutedEventArgs e)
    {
      var info = ((Button)sender).CommandParameter.ToString();
      var template = NumberingTemplatesDataSource.FirstOrDefault(n => n.Name == info.ToString());

      if (template == null)
        return;

      // Same rule dialog as for matching, configured with partitioning texts.
      var description = new ParametricRuleStringDetails(Resource1.PartitioningRulesTitle, Resource1.String_PartitioningRulesDescription, Resource1.String_GenericPartitioning);

      // Both flags and geometry matching are false, and an empty built-in matching map is passed,
      // so only the parameter list is edited here.
      var paramDialog = new ParametricRuleDialog(this.MainWindowHandle, description, false, false, this.Document, template?._partitioningParameters, false, new Dictionary<BuiltInCategory, bool>(), template?.Categories);
      var nameWindowRes = paramDialog.ShowDialog();
      if (nameWindowRes != null)
        if (nameWindowRes.Value)
        {
          template.PartitioningParameters = paramDialog.SelectedParameters.Select(
            paramInfo => (object)paramInfo.Parameter).ToList();
        }
      this.CheckIfChangedAndEnableApply();
    }


    /// <summary>
    /// Moves the selected template one place up or down by swapping it with its neighbour. Nothing
    /// happens with no selection or at either end of the list.
    /// </summary>
    private void SwapInNumberingTemplates(bool up)
    {
      var selectedIndex = NumberingTemplatesDataSource.IndexOf(MainDiagNumberingTemplates.SelectedItem as NumberingTemplateInfo);
      if (selectedIndex == -1)
        return;
      if (up == true && selectedIndex == 0)
        return;
      if (up == false && selectedIndex == NumberingTemplatesDataSource.Count - 1)
        return;

      var changedItemIndex = (up ? selectedIndex - 1 : selectedIndex + 1);

      var selectedDuplicatedSchedule = NumberingTemplatesDataSource[selectedIndex];
      var changedDuplicatedSchedule = NumberingTemplatesDataSource[changedItemIndex];

      if (selectedDuplicatedSchedule == null ||
          changedDuplicatedSchedule == null)
        return;

      // The two items trade places in the collection, which raises replace notifications for the
      // bound list.
      NumberingTemplatesDataSource[selectedIndex] = changedDuplicatedSchedule;
      NumberingTemplatesDataSource[changedItemIndex] = selectedDuplicatedSchedule;

      // Priorities are swapped back so each position keeps its priority. Trace with up from index
      // 2: item A with priority 5 sits at 2 and item B with priority 3 at 1; after the swap A is
      // at 1 with 3 and B is at 2 with 5.
      var tempPriority = NumberingTemplatesDataSource[changedItemIndex].Priority;
      NumberingTemplatesDataSource[changedItemIndex].Priority = NumberingTemplatesDataSource[selectedIndex].Priority;
      NumberingTemplatesDataSource[selectedIndex].Priority = tempPriority;

      CollectionViewSource.GetDefaultView(NumberingTemplatesDataSource).Refresh();

      // Selecting by item rather than index keeps the moved template selected at its new position.
      MainDiagNumberingTemplates.SelectedItem = selectedDuplicatedSchedule;
    }

    /// <summary>
    /// Handles a click on the enabled check box.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">Shows how an event has changed.</param>
    private void MainDiagIsEnabledCheckBox_Click(object sender, RoutedEventArgs e)
    {
      // The check box is bound to the template, so by the time this runs the Enabled value has
      // changed and the comparison sees it.
      this.CheckIfChangedAndEnableApply();
    }

    /// <summary>
    /// Insert a numbering template to an index
    /// </summary>
    /// <param name="template">The template to be inserted</param>
    /// <param name="index">The index where the template will be inserted</param>
    private void InsertTemplateAtIndex(NumberingTemplateInfo template, int index)
    {
      // Every item from the insertion point onward, the inserted one included, gains one priority.
      // If the items at 1 and 2 have priorities 2 and 3 and a template with priority p is inserted
      // at 1, they become 3 and 4 and the inserted one p + 1.
      this.NumberingTemplatesDataSource.Insert(index, template);

      for (int i = index; i < this.NumberingTemplatesDataSource.Count; i++)
        this.NumberingTemplatesDataSource[i].Priority += 1;

      this.MainDiagNumberingTemplates.SelectedItem = template;
    }

    /// <summary>
    /// Moves the selected template down, then rechecks the list; a reorder counts as a change
    /// because the comparison is positional.
    /// </summary>
    private void DownButton_Click(object sender, RoutedEventArgs e)
    {
      SwapInNumberingTemplates(false);
      this.CheckIfChangedAndEnableApply();
    }

    /// <summary>
    /// Moves the selected template up, then rechecks the list in the same way as the down button.
    /// </summary>
    private void UpButton_Click(object sender, RoutedEventArgs e)
    {
      SwapInNumberingTemplates(true);
      this.CheckIfChangedAndEnableApply();
    }

    /// <summary>
    /// Populate the interface with data from the document.
    /// </summary>
    private void FillDataFromDocument(Document document)
    {
      var defaultInteractionTemplates = new List<NumberingTemplateInfo>();
      // Each stored settings object becomes one template; category ids are converted back to
      // BuiltInCategory through their integer value.
      var advancedNumberingSchemaSettings = Autodesk.Revit.DB.NumberingSchema.GetAllAdvancedNumberingSchemaSettingsForADocument(document);
      foreach (var adns in advancedNumberingSchemaSettings)
      {
        var categories = adns.GetCategories().Select(ct => ((BuiltInCategory)ct.Value)).ToList();
        var matchingParameters = adns.GetMatchingParameters();
        var formattingSettings = adns.GetFormatting();
        var partitioningParameters = adns.GetPartitioningParameters();
        var dictionaryBuiltInMatching = new Dictionary<BuiltInCategory, bool>();
        // The built-in matching flags are keyed by category id in the document and by
        // BuiltInCategory in the interface.
        foreach (var bicat_bool in adns.GetUseBuiltInMatchingForCategories())
          dictionaryBuiltInMatching[(BuiltInCategory)bicat_bool.Key.Value] = bicat_bool.Value;

        var schema = NumberingSchema.GetNumberingSchema(document, adns.Name);
        // A settings entry whose schema object isn't valid is reported to the debug log and left
        // out of the list.
        if (!schema.IsValidObject)
        {
          Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(
          @"Invalid Numbering Schema received for Numbering Template",
          "Alex Morgan", "08/07/2024");
          continue;
        }

        defaultInteractionTemplates.Add(new NumberingTemplateInfo(document,
          schema, adns.Name, categories, adns.GetNumberingOutputParameter(),
          matchingParameters, partitioningParameters, adns.Enabled,
          adns.Priority, adns.MatchGeometry, dictionaryBuiltInMatching, formattingSettings));
      }
      // The collection is cleared and refilled, rather than replaced, so the bound view and its
      // filter keep working; templates are added in ascending priority order.
      this.NumberingTemplatesDataSource.Clear();
      defaultInteractionTemplates.OrderBy(e => e.Priority).ToList().ForEach(this.NumberingTemplatesDataSource.Add);
    }

    /// <summary>
    /// Turns every template into an AdvancedNumberingSchemaSettings and writes all of them in one
    /// transaction. Returns true only when the write commits; a circular dependency or a Revit
    /// exception shows a message and returns false.
    /// </summary>
    private bool ApplySettings()
    {
      var constructedSchedules = new List<AdvancedNumberingSchemaSettings>();
      foreach (var interactionTemplatesDataSourceItem in NumberingTemplatesDataSource)
      {
        // A template whose output parameter has an invalid id triggers a warning naming it; the
        // loop then goes on and builds its settings too.
        if ((interactionTemplatesDataSourceItem.NumberingOutputParameter as NumberingParameter).ParameterId == ElementId.InvalidElementId)
        {
          TaskDialog warning = new TaskDialog(Resource1.String_GenericWarning);
          warning.TitleAutoPrefix = false;
          warning.MainInstruction = string.Format(Resource1.String_NumberingDialogInvalidOutputParamMI, interactionTemplatesDataSourceItem.Name);
          warning.MainContent = Resource1.String_NumberingDialogInvalidOutputParamMC;
          warning.Show();
        }
        var newSchedule = new AdvancedNumberingSchemaSettings();
        var numberingSchema = interactionTemplatesDataSourceItem.GetNumberingSchema();
        // OldName is filled only for templates tied to an existing schema; templates created in
        // this dialog leave it unset.
        if (numberingSchema != (object)null)
          newSchedule.OldName = ((Element)numberingSchema).Name;
        newSchedule.Enabled = interactionTemplatesDataSourceItem.Enabled;
        newSchedule.Name = interactionTemplatesDataSourceItem.Name;
        newSchedule.Priority = interactionTemplatesDataSourceItem.Priority;
        // Categories and parameter lists go in as hash sets, so any duplicates collapse to one
        // entry.
        newSchedule.SetCategories(interactionTemplatesDataSourceItem.Categories.Select(ct => new ElementId(ct)).ToHashSet());
        newSchedule.SetMatchingParameters(interactionTemplatesDataSourceItem._matchingParameters.ToHashSet());
        newSchedule.SetPartitioningParameters(interactionTemplatesDataSourceItem._partitioningParameters.ToHashSet());
        newSchedule.MatchGeometry = interactionTemplatesDataSourceItem.MatchGeometry;
        newSchedule.SetNumberingOutputParameter(interactionTemplatesDataSourceItem.NumberingOutputParameter as NumberingParameter);
        var dictionaryBIMatching = new Dictionary<ElementId, bool>();
        foreach (var bicat_bool in interactionTemplatesDataSourceItem.UseBuiltInMatchingForCategories)
          dictionaryBIMatching[new ElementId(bicat_bool.Key)] = bicat_bool.Value;
        newSchedule.SetUseBuiltInMatchingForCategories(dictionaryBIMatching);

        // The formatting options map one to one onto the document's format settings; the
        // first-number option is cast to the document's enum type.
        var numberingFormatSettings = new NumberingFormatSettings()
        {
          MinimumNumberOfDigits = interactionTemplatesDataSourceItem.MinimumNumberOfDigits,
          AsCharacters = interactionTemplatesDataSourceItem.AsCharacters,
          FirstNumberFormattingOption = (FirstNumberFormattingOptions)interactionTemplatesDataSourceItem.FirstNumberFormattingOption,
          UppercaseCharacters = interactionTemplatesDataSourceItem.UppercaseCharacters
        };
        // Each interface formatting entry becomes a formatted parameter carrying its prefix,
        // sample value, suffix and separator.
        var parameters = interactionTemplatesDataSourceItem.FormattingParameters.Select(f =>
        {
          var nfp = new NumberingFormattedParameter() { };
          nfp.SetParameter(f.Parameter.Parameter);
          nfp.Prefix = f.ParameterPrefix;
          nfp.SampleValue = f.SampleValue;
          nfp.Suffix = f.ParameterSuffix;
          nfp.Separator = f.Separator;
          return nfp;
        }).ToList();
        numberingFormatSettings.SetParameters(parameters);
        newSchedule.SetFormatting(numberingFormatSettings);
        constructedSchedules.Add(newSchedule);
      }

      // Dependencies between templates are checked across the full new set before any transaction
      // opens, so a failing set never reaches the document.
      if (!Autodesk.Revit.DB.NumberingSchema.ValidateCircularDependency(Document, constructedSchedules))
      {
        TaskDialog.Show("Revit", Resource1.String_CircularDependencyErrorMessage);
        return false;
      }

      using (Transaction transaction = new Transaction(Document))
        try
        {
          transaction.Start(Resource1.UpdateTemplateTransaction);
          // All templates are written in one call, so the document's settings are replaced as a
          // whole list.
          Autodesk.Revit.DB.NumberingSchema.SetAllAdvancedNumberingSchemaSettingsForADocument(Document, constructedSchedules);
          transaction.Commit();
          return true;
        }
        catch (Autodesk.Revit.Exceptions.ApplicationException revitException)
        {
          TaskDialog.Show("Revit", revitException.Message);
          transaction.RollBack();
          return false;
        }
        catch
        {
          transaction.RollBack();
          return false;
        }

      
    }


    /// <summary>
    /// Enables Apply when the list differs from the copies. A different count decides at once;
    /// otherwise items are compared pairwise by position, so moving a template up or down counts as
    /// a change. The selected template is then told the button state so it can recompute its
    /// affected elements and status.
    /// </summary>
    private void CheckIfChangedAndEnableApply()
    {
      var selectedNumberingTemplate = this.MainDiagNumberingTemplates.SelectedItem as NumberingTemplateInfo;
      if (this._previousState.Count != this.NumberingTemplatesDataSource.Count)
      {
        this.MainDiagApplyButton.IsEnabled = true;
        if (selectedNumberingTemplate != null)
          selectedNumberingTemplate.CalculateAffectedElementsAndTemplateStatus(MainDiagApplyButton.IsEnabled);
        return;
      }

      // Zip pairs items by index; the counts are equal here, so no item is left out of the
      // comparison.
      var items = this._previousState.Zip(this.NumberingTemplatesDataSource, (x, y) => new { oldTemplate = x, newTemplate = y });

      foreach (var item in items)
      {
        if (!item.oldTemplate.CompareEqual(item.newTemplate))
        {
          this.MainDiagApplyButton.IsEnabled = true;
          if (selectedNumberingTemplate != null)
            selectedNumberingTemplate.CalculateAffectedElementsAndTemplateStatus(MainDiagApplyButton.IsEnabled);
          return;
        }
      }
      this.MainDiagApplyButton.IsEnabled = false;
      if (selectedNumberingTemplate != null)
        selectedNumberingTemplate.CalculateAffectedElementsAndTemplateStatus(MainDiagApplyButton.IsEnabled);
    }

    /// <summary>
    /// Handles a click on the OK button.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">Shows how an event has changed.</param>
    private void OkButton_Click(object sender, RoutedEventArgs e)
    {
      // The window closes only after a successful save; on failure it stays open with the user's
      // edits intact.
      if(ApplySettings())
      {
        Window.GetWindow(this).DialogResult = true;
        Window.GetWindow(this).Close();
      }
    }

    protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
    {
      base.OnPreviewKeyDown(e);

      // Escape goes through the same path as the Cancel button, closing the window without saving.
      if(e.Key == System.Windows.Input.Key.Escape)
        this.CancelButton_Click(this, new RoutedEventArgs());
    }

    /// <summary>
    /// Handles a click on the cancel button.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">Shows how an event has changed.</param>
    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
      // Cancel saves nothing; edits that were already applied with Apply remain in the document.
      Window.GetWindow(this).DialogResult = false;
      Window.GetWindow(this).Close();
    }

    /// <summary>
    /// Saves, then reloads the list from the document and takes the copies again, so the next
    /// comparison starts from what was saved.
    /// </summary>
    private bool ApplyAndRefreshTemplatesData()
    {
      if (ApplySettings())
      {
        // if the user has renamed a template during the dialog, the template objects might not exist in the current state
        // reload data
        this.FillDataFromDocument(Document);
        // The copies are rebuilt from the reloaded templates, not the edited ones, so they match
        // what the document now holds.
        this._previousState.Clear();
        foreach (var template in NumberingTemplatesDataSource)
          this._previousState.Add(template.MakeInterfaceCopy());
        return true;
      }

      return false;
    }
    /// <summary>
    /// Handles a click on the Apply button.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">Shows how an event has changed.</param>
    private void ApplyButon_Click(object sender, RoutedEventArgs e)
    {
      // The index comes from the button's CommandParameter and is read before the reload;
      // refilling the collection clears the selection, so it is set again afterwards.
      var index = (int)((Button)sender).CommandParameter;

      if (!ApplyAndRefreshTemplatesData())
        return;

      this.MainDiagNumberingTemplates.SelectedIndex = index;

      // Set directly because the reloaded list matches the new copies; no comparison is needed.
      this.MainDiagApplyButton.IsEnabled = false;
    }
  }
}
