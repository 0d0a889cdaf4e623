/*
 * A WPF child dialog where the user builds a numbering label format by moving parameters from a
 * filtered, name-sorted list of available parameters into an ordered list of selected ones, with a
 * live preview built from each selected entry's prefix, sample value, suffix and separator. The
 * internal constructor gathers the parameters for the given categories, drops those already
 * selected, binds the controls to the dialog itself and restores the digit count, character mode
 * and first-number option from the template. Search text and source changes re-run the view filter
 * and recount it, while add, remove and move operations edit both collections and rebuild the
 * preview. The digits and "number as" combo boxes rewrite the sample value of the first
 * non-removable selected entry. OK, Cancel and Escape close the hosting window with a dialog
 * result.
 */
using Autodesk.UI.Windows;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using NumberingUI.Properties;

namespace Autodesk.NumberingUI.GUI
{
    public partial class FormattingDialog : ChildWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Replaced in PopulateParameters by sources built over the same AvailableParameters
        /// instance; the selected source is what the available-list filter checks against.
        /// </summary>
        public ObservableCollection<ParametersSource> AvailableParameterSources { get; private set; } = new ObservableCollection<ParametersSource>();

        /// <summary>
        /// True only when there is more than one source to choose from.
        /// </summary>
        public bool AvailableParameterSourcesEnabled { get; private set; }

        public ObservableCollection<ParameterInfo> AvailableParameters { get; private set; } = new ObservableCollection<ParameterInfo>();

        public ObservableCollection<FormattingParameterInfo> SelectedFormattingParameters { get; private set; } = new ObservableCollection<FormattingParameterInfo>();
        /// <summary>
        /// Filled in the order that Enum.GetValues returns FirstNumberFormattingOptions, so a combo
        /// index maps back to an enum value through GetEnumValueByIndex.
        /// </summary>
        public ObservableCollection<string> AvailableFirstNumberFormattingOptions { get; private set; } = new ObservableCollection<string>();

        /// <summary>
        /// Loads only the XAML and sets up no data, collections or bindings.
        /// </summary>
        public FormattingDialog()
        {
            InitializeComponent();
        }

        private int _selectedFirstNumberFormattingOptionIndex;
        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged.
        /// </summary>
        public int SelectedFirstNumberFormattingOptionIndex
        {
            get => _selectedFirstNumberFormattingOptionIndex;
            set
            {
                _selectedFirstNumberFormattingOptionIndex = value;
                OnPropertyChanged(nameof(SelectedFirstNumberFormattingOptionIndex));
            }
        }

        /// <summary>
        /// Enum.GetValues returns the values sorted by their underlying number, so index 1 yields
        /// the second-smallest member. A negative index, including -1 from a failed IndexOf, throws
        /// here.
        /// </summary>
        public T GetEnumValueByIndex<T>(int index) where T : Enum
        {
            Array values = Enum.GetValues(typeof(T));
            if (index < 0 || index >= values.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(index), "Index is out of range.");
            }
            return (T)values.GetValue(index);
        }

        internal FirstNumberFormattingOptions SelectedFirstNumberFormattingOption => GetEnumValueByIndex<FirstNumberFormattingOptions>(SelectedFirstNumberFormattingOptionIndex);

        /// <summary>
        /// Matches DigitsComboBox by offset one: 3 digits means combo index 2.
        /// </summary>
        public int MinimumNumberOfDigits { get; set; }

        public bool AsCharacters { get; set; }

        /// <summary>
        /// Changed only by UpdateNumberValueAs and NumberValuesAsComboBox_SelectionChanged.
        /// </summary>
        public bool UppercaseCharacters { get; set; } = true;

        private string _previewFormattingLabel;

        /// <summary>
        /// Notifies only when the text really changes.
        /// </summary>
        public string PreviewFormattingLabel
        {
            get => _previewFormattingLabel;
            set
            {
                if (_previewFormattingLabel != value)
                {
                    _previewFormattingLabel = value;
                    OnPropertyChanged(nameof(PreviewFormattingLabel));
                }
            }
        }


        private string _availableParamsCount;

        /// <summary>
        /// Holds the localized list label followed by the filtered count, for example
        /// "&lt;label&gt; 12".
        /// </summary>
        public string AvailableParamsCount
        {
            get => _availableParamsCount;
            set
            {
                _availableParamsCount = value;
                OnPropertyChanged(nameof(AvailableParamsCount));
            }
        }

        /// <summary>
        /// Owner window handle, passed to SetParent so the dialog is parented to the host's main
        /// window.
        /// </summary>
        readonly private IntPtr MainWindowHandle;

        internal FormattingDialog(IntPtr mainWindowHandle, Document document, NumberingTemplateInfo numberingTemplateInfo,
            IEnumerable<BuiltInCategory> categoryIds, List<FormattingParameterInfo> formattingParameterInfos, int minimumDigitsNumber)
        {
            // Replaced again inside PopulateParameters with a collection built from
            // formattingParameterInfos.
            SelectedFormattingParameters = new System.Collections.ObjectModel.ObservableCollection<FormattingParameterInfo>();

            MainWindowHandle = mainWindowHandle;
            base.SetParent(MainWindowHandle);
            // The collections are filled before the XAML loads and DataContext is set, because
            // replacing these collection properties raises no PropertyChanged.
            PopulateParameters(document, numberingTemplateInfo, categoryIds, formattingParameterInfos);

            InitializeComponent();

            DataContext = this;
            availableParameterList.DataContext = this;
            SelectedFormattingParameterList.DataContext = this;
            // Maps the template's flags to the "number as" combo: index 0 for numbers, 1 for
            // uppercase and 2 for lowercase characters.
            UpdateNumberValueAs(numberingTemplateInfo.AsCharacters, numberingTemplateInfo.UppercaseCharacters);

            // Set the filter on the source for AvailableParameter search
            var defaultView = CollectionViewSource.GetDefaultView(AvailableParameters) as CollectionView;
            // The filter and the sort apply to the shared default view, so every control bound to
            // AvailableParameters sees the filtered, name-ordered items.
            defaultView.Filter = FilterAvailableParametersInterface;
            // add sorting by name
            defaultView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

            MinimumNumberOfDigits = minimumDigitsNumber;
            // Converts the digit count to a combo index, so 2 digits selects index 1.
            DigitsComboBox.SelectedIndex = MinimumNumberOfDigits - 1;
            // Selects the first source, which the filter then uses to hide parameters that source
            // does not offer.
            AvailableParametersComboBox.SelectedIndex = 0;
            AvailableParameterSourcesEnabled = (AvailableParameterSources.Count > 1);

            // Convert enumerations in form of int into list of FirstNumberFormattingOptions objects.
            List<FirstNumberFormattingOptions> firstNumberFormattingOptions = Enum.GetValues(typeof(FirstNumberFormattingOptions))
                .Cast<FirstNumberFormattingOptions>()
                .ToList();
            // Display strings are added in the same order as this list, so the IndexOf below gives
            // the matching combo index.
            PopulateFirstNumberFormattingOptionsInInterface(firstNumberFormattingOptions);
            // Finding index of enumeration type in list and assigning it as selected index for combo box in interface.
            SelectedFirstNumberFormattingOptionIndex = firstNumberFormattingOptions.IndexOf((FirstNumberFormattingOptions)numberingTemplateInfo.FirstNumberFormattingOption);
            // Counted only after the filter, sort and source selection are in place, so the label
            // shows the filtered total.
            UpdateAvailableParamsCount();
        }

        /// <summary>
        /// A ParameterInfo passes when no source is selected or the selected source accepts it, and
        /// its name contains the search text regardless of case, so "mark" matches "Mark Number".
        /// Any other item passes only while the search box is empty.
        /// </summary>
        private bool FilterAvailableParametersInterface(object item)
        {
            string searchStr = searchTextBox.Text;
            ParameterInfo param = item as ParameterInfo;
            if (param != null)
            {
                ParametersSource src = AvailableParametersComboBox.SelectedItem as ParametersSource;
                if (src != null && !src.AvailableParameter(param))
                {
                    return false;
                }

                if (string.IsNullOrEmpty(searchStr))
                {
                    return true;
                }

                return param.Name.IndexOf(searchStr, StringComparison.OrdinalIgnoreCase) >= 0;
            }
            else if (string.IsNullOrEmpty(searchStr))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the three listed enum members add a localized string; any other member adds no
        /// entry.
        /// </summary>
        private void PopulateFirstNumberFormattingOptionsInInterface(List<FirstNumberFormattingOptions> firstNumberFormattingOptions)
        {
            AvailableFirstNumberFormattingOptions.Clear();

            foreach (var option in firstNumberFormattingOptions)
            {
                if (option == FirstNumberFormattingOptions.FirstNumberIsHidden)
                {
                    AvailableFirstNumberFormattingOptions.Add(Resource1.String_FormattingDialogFormattingFirstNumInSeqItem1);
                }
                else if (option == FirstNumberFormattingOptions.ShowFirstNumberWithFormat)
                {
                    AvailableFirstNumberFormattingOptions.Add(Resource1.String_FormattingDialogFormattingFirstNumInSeqItem2);
                }
                else if (option == FirstNumberFormattingOptions.ShowFirstNumberWithoutFormat)
                {
                    AvailableFirstNumberFormattingOptions.Add(Resource1.String_FormattingDialogFormattingFirstNumInSeqItem3);
                }
            }
        }

        /// <summary>
        /// Counts what the view currently exposes after filtering, not the raw collection, and
        /// returns 0 if the default view is not a CollectionView.
        /// </summary>
        private int GetFilteredAvailableParametersCount()
        {
            if (!(CollectionViewSource.GetDefaultView(AvailableParameters) is CollectionView view))
            {
                return 0;
            }
            return view.Cast<object>().Count();
        }

        private void UpdateAvailableParamsCount()
        {
            int itemCount = GetFilteredAvailableParametersCount();
            AvailableParamsCount = $"{Resource1.String_GenericAvailableParamsListBox} {itemCount}";
        }

        /// <summary>
        /// When asCharacters is false, UppercaseCharacters keeps its previous value and only the
        /// combo is reset to index 0.
        /// </summary>
        private void UpdateNumberValueAs(bool asCharacters, bool uppercase)
        {
            AsCharacters = asCharacters;
            NumberValuesAsComboBox.SelectedIndex = 0;
            if (asCharacters)
            {
                if (uppercase)
                {
                    UppercaseCharacters = uppercase;
                    NumberValuesAsComboBox.SelectedIndex = 1;
                }
                else
                {
                    UppercaseCharacters = uppercase;
                    NumberValuesAsComboBox.SelectedIndex = 2;
                }
            }
        }

        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var defaultView = CollectionViewSource.GetDefaultView(AvailableParameters);
            // Refresh re-runs FilterAvailableParametersInterface over every item before the count
            // is recomputed.
            defaultView.Refresh();
            UpdateAvailableParamsCount();
        }

        private void AvailableParametersComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var defaultView = CollectionViewSource.GetDefaultView(AvailableParameters);
            // A different source changes which parameters pass the filter, so the view and the
            // count are rebuilt.
            defaultView.Refresh();
            UpdateAvailableParamsCount();
        }


        private void PopulateParameters(Document document, NumberingTemplateInfo numberingTemplateInfo, IEnumerable<BuiltInCategory> categoryIds, List<FormattingParameterInfo> formattingParameterInfos)
        {
            List<NumberingParameter> parametersForCategories = categoryIds
                .SelectMany(catId => NumberingSchema.GetAvailableParameters(catId.ToElementId(), document)
                ).Distinct().ToList();
            // Adding NumberingTemplateName and NumberingTemplateId.
            parametersForCategories.Add(new NumberingParameter(BuiltInParameter.NumberingTemplateName.ToElementId(), NumberingParameterType.Text));
            parametersForCategories.Add(new NumberingParameter(BuiltInParameter.NumberingTemplateId.ToElementId(), NumberingParameterType.Text));

            // The available list comes from ParameterInfo.GetAllFromCategories for the requested
            // categories.
            this.AvailableParameters = new System.Collections.ObjectModel.ObservableCollection<ParameterInfo>(
                ParameterInfo.GetAllFromCategories(document, categoryIds, ElementId.InvalidElementId, true)
                );
            AvailableParameterSources = new System.Collections.ObjectModel.ObservableCollection<ParametersSource>(
                ParametersSource.GetParametersSourcesFromCategories(document, categoryIds, AvailableParameters)
                );
            SelectedFormattingParameters = new System.Collections.ObjectModel.ObservableCollection<FormattingParameterInfo>(formattingParameterInfos);

            // Removes every available entry whose Parameter equals an already selected one, so a
            // parameter never appears in both lists.
            foreach (var param in formattingParameterInfos)
            {
                // remove param from suggestions
                var paramMatches = AvailableParameters.Where(p => p.Parameter.Equal(param.Parameter.Parameter));
                // The lazy Where query is copied with ToList first, because removing items from
                // the collection while enumerating it would throw InvalidOperationException.
                foreach (var p in paramMatches.ToList())
                {
                    AvailableParameters.Remove(p);
                }
            }

            // Builds the first preview from the incoming selection.
            updatePreviewLabel();
        }


        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Window.GetWindow finds the window hosting this child, which carries the dialog
            // result.
            var window = Window.GetWindow(this);
            window.DialogResult = true;
            window.Close();
        }


        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            window.DialogResult = false;
            window.Close();
        }

        /// <summary>
        /// Escape goes through the cancel handler, so the window closes with DialogResult false
        /// after base handling runs.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Escape)
            {
                CancelButton_Click(this, new RoutedEventArgs());
            }
        }

        private void AddSelectedFormattingParam()
        {
            ParameterInfo param = (ParameterInfo)availableParameterList.SelectedItem;
            if (param == null)
            {
                return;
            }

            // The next selection index is chosen before removal. With 5 visible items and the last
            // one (index 4) selected, the selection moves to index 3; otherwise it stays at the
            // same index, which lands on the item that slides into the gap. A single remaining
            // item gives -1, which clears the selection.
            int newIndex = availableParameterList.SelectedIndex;
            if (newIndex == (GetFilteredAvailableParametersCount() - 1))
            {
                newIndex -= 1;
            }

            AvailableParameters.Remove(param);
            FormattingParameterInfo info = new FormattingParameterInfo(param);
            SelectedFormattingParameters.Add(info);
            updatePreviewLabel();
            UpdateAvailableParamsCount();

            // Selects the newly added entry at the end of the selected list.
            SelectedFormattingParameterList.SelectedIndex = SelectedFormattingParameters.IndexOf(info);
            availableParameterList.SelectedIndex = newIndex;
        }

        private void RemoveSelectedFormattingParam()
        {
            FormattingParameterInfo selectedRow = SelectedFormattingParameterList.SelectedItem as FormattingParameterInfo;
            // Only removable rows can be taken out, so the non-removable number entry always stays
            // in the selected list.
            if (selectedRow == null || !selectedRow.IsRemovable)
            {
                return;
            }

            // Single requires exactly one selected entry with this parameter; zero or several
            // matches throw.
            FormattingParameterInfo colB = this.SelectedFormattingParameters.Where(p => p.Parameter.Parameter.Equal(selectedRow.Parameter.Parameter)).Single<FormattingParameterInfo>();
            int newIndex = SelectedFormattingParameters.IndexOf(colB);
            // Removing the last of 3 rows (index 2) moves the selection to index 1, and removing
            // the only row gives -1.
            if (newIndex == (SelectedFormattingParameters.Count - 1))
            {
                newIndex -= 1;
            }

            SelectedFormattingParameters.Remove(colB);
            // The parameter returns to the available list, where the view's sort places it by
            // name.
            AvailableParameters.Add(selectedRow.Parameter);
            updatePreviewLabel();
            UpdateAvailableParamsCount();

            availableParameterList.SelectedIndex = AvailableParameters.IndexOf(selectedRow.Parameter);
            SelectedFormattingParameterList.SelectedIndex = newIndex;
        }

        private void AddFormattingParameterButton_Click(object sender, RoutedEventArgs e)
        {
            AddSelectedFormattingParam();
        }

        private void RemoveFormattingParameterButton_Click(object sender, RoutedEventArgs e)
        {
            RemoveSelectedFormattingParam();
        }

        /// <summary>
        /// Does nothing while the Add button is disabled; otherwise invokes the button through its
        /// automation peer, which raises its Click just as a real press would.
        /// </summary>
        private void availableParameterList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!AddFormattingParameterButton.IsEnabled)
            {
                return;
            }

            ButtonAutomationPeer peer = new ButtonAutomationPeer(AddFormattingParameterButton);
            IInvokeProvider invokeProv = peer.GetPattern(PatternInterface.Invoke) as IInvokeProvider;
            invokeProv.Invoke();
        }

        /// <summary>
        /// Concatenates prefix, sample value and suffix for each entry, adding the separator after
        /// every entry except the last. Entries ("L","3","","-") and ("","001","","x") give
        /// "L3-001", because the last separator is dropped.
        /// </summary>
        private void updatePreviewLabel()
        {
            string label = "";
            int count = SelectedFormattingParameters.Count;
            for (int i = 0; i < count; ++i)
            {
                var info = SelectedFormattingParameters[i];
                label += info.ParameterPrefix;
                label += info.SampleValue;
                label += info.ParameterSuffix;
                if (i != count - 1)
                {
                    label += info.Separator;
                }
            }
            this.PreviewFormattingLabel = label;
        }

        /// <summary>
        /// Rebuilds the preview whenever an edited prefix, suffix, separator or sample text
        /// changes.
        /// </summary>
        private void formattingChangedEventHandler(object sender, TextChangedEventArgs args)
        {
            updatePreviewLabel();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The first entry cannot move up, and the preview is rebuilt only when a move happens.
        /// </summary>
        private void MoveUpFormattingParameterUpButton_Click(object sender, RoutedEventArgs e)
        {
            FormattingParameterInfo selectedRow = SelectedFormattingParameterList.SelectedItem as FormattingParameterInfo;
            if (selectedRow == null)
            {
                return;
            }

            int index = SelectedFormattingParameters.IndexOf(selectedRow);
            if (index > 0)
            {
                SelectedFormattingParameters.Move(index, index - 1);
                updatePreviewLabel();
            }
        }

        /// <summary>
        /// The last entry cannot move down, so index + 1 never leaves the collection.
        /// </summary>
        private void MoveDownFormattingParameterUpButton_Click(object sender, RoutedEventArgs e)
        {
            FormattingParameterInfo selectedRow = SelectedFormattingParameterList.SelectedItem as FormattingParameterInfo;
            if (selectedRow == null)
            {
                return;
            }

            int index = SelectedFormattingParameters.IndexOf(selectedRow);
            if (index < SelectedFormattingParameters.Count - 1)
            {
                SelectedFormattingParameters.Move(index, index + 1);
                updatePreviewLabel();
            }
        }

        /// <summary>
        /// Ignored in character mode and while DigitsComboBox is still null during XAML loading.
        /// Selecting no item falls back to 1 digit.
        /// </summary>
        private void DigitsComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (AsCharacters)
                return;

            if (DigitsComboBox == null)
                return;

            ComboBoxItem comboBoxItem = DigitsComboBox.SelectedItem as ComboBoxItem;
            MinimumNumberOfDigits = (comboBoxItem != null && comboBoxItem.Content != null) ? int.Parse((string)((ComboBoxItem)DigitsComboBox.SelectedItem).Content) : 1;
            var numberItem =
                SelectedFormattingParameters.First<FormattingParameterInfo>(item => item.IsRemovable == false);
            // Leading zeros are stripped and the value is then padded to the new width. "0012"
            // with 3 digits becomes "12" and then "012". "0" trims to an empty string, which fails
            // to parse and resets to "1".
            numberItem.SampleValue = numberItem.SampleValue.TrimStart('0');
            int numberVal = 1;
            if (!Int32.TryParse(numberItem.SampleValue, out numberVal))
                numberItem.SampleValue = "1";

            // A sample longer than the width, such as "12345" with 3 digits, is kept as it is, and
            // no refresh or preview update happens in that case.
            if (numberItem.SampleValue.Count() <= MinimumNumberOfDigits)
            {
                numberItem.SampleValue = numberItem.SampleValue.PadLeft(MinimumNumberOfDigits, '0');
                CollectionViewSource.GetDefaultView(SelectedFormattingParameters).Refresh();
                updatePreviewLabel();
            }
        }

        private void NumberValuesAsComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 returns to numeric mode and reapplies the digit padding by calling the
            // digits handler directly, which ignores its arguments.
            if (NumberValuesAsComboBox.SelectedIndex == 0)
            {
                AsCharacters = false;
                DigitsComboBox_SelectionChanged(null, null);
                return;
            }

            AsCharacters = true;
            // The same non-removable entry must exist here as in the digits handler, since First
            // throws otherwise.
            var numberItem =
                SelectedFormattingParameters.First<FormattingParameterInfo>(item => item.IsRemovable == false);
            if (NumberValuesAsComboBox.SelectedIndex == 1)
            {
                UppercaseCharacters = true;
                numberItem.SampleValue = Resource1.String_FormattingDialogDefaultSampleUpper;
            }
            else
            {
                UppercaseCharacters = false;
                numberItem.SampleValue = Resource1.String_FormattingDialogDefaultSampleLower;
            }
            // The selected list's view is refreshed so the grid re-reads the new sample value
            // before the preview is rebuilt.
            CollectionViewSource.GetDefaultView(SelectedFormattingParameters).Refresh();
            updatePreviewLabel();
        }

    }
}
