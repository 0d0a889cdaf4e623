/*
 * Shows every numbering sequence of one numbering schema in a filterable grid and writes the
 * user's edits back to the Revit document. The constructor wires a filter onto the grid's default
 * collection view and then loads rows. PopulateNumberingSequences turns each sequence info into a
 * NumberingSequence row. The Apply, OK, Edit Template and Remove Gaps handlers all go through
 * ApplyNumberSequencesDataGridChanges, which shifts starting values and renames partitions inside
 * one transaction, then reloads the rows. Each row keeps its loaded name and starting value beside
 * the edited ones, and that pair is how changes are detected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Animation;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NumberingUI.Properties;

namespace Autodesk.NumberingUI.GUI
{
    /// <summary>
    /// One editable grid row; the Initial* properties hold the values as loaded so the dialog can
    /// tell which cells the user changed.
    /// </summary>
    public class NumberingSequence
    {
        public bool IsSequenceNameReadOnly { get; set; }
        public string SequenceName { get; set; } = "";
        public string InitialSequenceName { get; set; } = "";
        public string InitialSequenceNameUI { get; set; } = "";
        public string SequenceNameUI { get; set; } = "";
        public string StartingValue { get; set; } = "";
        public string InitialStartingValue { get; set; } = "";
        public int Count { get; set; }
        public int Increment { get; set; } = 1;
        public string InUse { get; set; } = "";
        public bool HasGaps { get; set; } = false;

        /// <summary>
        /// An empty partition name is kept as-is in SequenceName for schema calls, while
        /// SequenceNameUI shows a localized label instead. Both loaded values are captured last so
        /// they match the displayed ones.
        /// </summary>
        public NumberingSequence(string name)
        {
            SequenceName = name;

            if (name == "")
            {
                SequenceNameUI = Resource1.Unassigned_PartitionUIName;
            }
            else
            {
                SequenceNameUI = name;
            }

            InitialSequenceNameUI = SequenceNameUI;
            InitialSequenceName = SequenceName;
        }
    }

    public partial class NumberSequenceDialog : 
        Autodesk.UI.Windows.ChildWindow,
        System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Window caption, built from a resource prefix followed directly by the schema's name.
        /// </summary>
        public string TemplateName {get; private set;}
        public ObservableCollection<NumberingSequence> NumberingSequences { get; private set; } =
            new ObservableCollection<NumberingSequence>();

        private readonly nint MainWindowHandle;
        private readonly NumberingSchema? NumberingSchema;
        private readonly Document? RvtDocument;
        private readonly UIApplication? UIApplication;
        private bool _hasErrors;

        // The dialog box can either launch an instance of the TemplateEditor or will definitely have one behind.
        private readonly bool HasTheTemplateEditorBehind;

        /// <summary>
        /// The filter is attached before InitializeComponent, while the collection is still empty,
        /// so FilterNumberingSequences never runs before FilterPartitionTextBox exists. Rows are
        /// loaded only after the XAML is initialized, because the gap check touches
        /// GapsInSequenceText.
        /// </summary>
        public NumberSequenceDialog(IntPtr mainWindowHandle, UIApplication uIApplication, Document document,
            NumberingSchema numberingSchema, bool hasTheTemplateEditorBehind)
        {
            RvtDocument = document;
            UIApplication = uIApplication;
            MainWindowHandle = mainWindowHandle;
            NumberingSchema = numberingSchema;
            TemplateName = Resource1.NumberSequenceTitle + numberingSchema.Name;
            HasTheTemplateEditorBehind = hasTheTemplateEditorBehind;

            DataContext = this;
            
            System.ComponentModel.ICollectionView viewSource =
            (System.ComponentModel.ICollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(NumberingSequences);
            viewSource.Filter = new Predicate<object>(FilterNumberingSequences);

            SetParent(MainWindowHandle);
            InitializeComponent();
            PopulateNumberingSequences();
        }

        private void PopulateNumberingSequences()
        {
            if (NumberingSchema is null)
            {
                return;
            }

            // Falls back to a dispatcher context for this window, so rows built on worker threads
            // are still added to the bound collection on the UI thread.
            SynchronizationContext? synchronizationContext = SynchronizationContext.Current
                ?? new System.Windows.Threading.DispatcherSynchronizationContext(Dispatcher);
            NumberingSequences.Clear();

            var numberingSchema = NumberingSchema;
            var allNumberingSeqList = numberingSchema.GetNumberingSequencesInfos();
            var partitionValueCanChange = numberingSchema.CanChangePartitioningValue();

            // Rows are built in parallel, so they reach the grid in whatever order their Posts
            // run, not in the schema's order.
            Parallel.ForEach(allNumberingSeqList, numberingSequenceInfo =>
            {
                NumberingSequence numberingSequence = new NumberingSequence(numberingSequenceInfo.PartitionName);

                PopulateNumberingSequence(numberingSequenceInfo, numberingSequence, partitionValueCanChange);

                synchronizationContext?.Post(_ =>
                {
                    NumberingSequences.Add(numberingSequence);
                }, null);
            });

            // Parallel.ForEach returns only after every body has posted its Add, so the gap check
            // is queued behind all of them and sees the full list.
            if (synchronizationContext is null)
            {
                CheckIfGapsTextVisibility();
            }
            else
            {
                synchronizationContext.Post(_ => CheckIfGapsTextVisibility(), null);
            }
        }

        /// <summary>
        /// Shows the gaps note if at least one loaded row has gaps, and hides it otherwise,
        /// including when there are no rows.
        /// </summary>
        private void CheckIfGapsTextVisibility()
        {
            GapsInSequenceText.Visibility = Visibility.Hidden;

            foreach (var item in NumberingSequences)
            {
                if (item.HasGaps)
                {
                    GapsInSequenceText.Visibility = Visibility.Visible;
                    break;
                }
            }
        }

        /// <summary>
        /// Copies the info's count and gap flag, shows its first number in the schema's number or
        /// letter format, and makes the name read-only when the schema does not allow partition
        /// values to change. InitialStartingValue is taken from the already encoded text, so a
        /// later comparison is text against text.
        /// </summary>
        private void PopulateNumberingSequence(NumberingSequenceInfo numberingSequenceInfos, NumberingSequence numSeq, bool partitionValueCanChange)
        {
            numSeq.InUse = FormatInUse(numberingSequenceInfos);
            numSeq.Count = numberingSequenceInfos.Count;
            numSeq.StartingValue = EncodeToUI(numberingSequenceInfos.FirstNumber);
            numSeq.InitialStartingValue = numSeq.StartingValue;
            numSeq.IsSequenceNameReadOnly = !partitionValueCanChange;
            numSeq.HasGaps = numberingSequenceInfos.HasGaps;
        }

        /// <summary>
        /// Builds the "In use" range text, for example "1 - 10" or, when the sequence has gaps, "1
        /// - 10*"; the trailing asterisk marks those rows.
        /// </summary>
        private string FormatInUse(NumberingSequenceInfo numberingSequenceInfos)
        {
            string seperator = " - ";
            string gapsFinder = "*";

            string inUse = numberingSequenceInfos.FormattedFirstNumber;
            inUse += seperator;
            inUse += numberingSequenceInfos.FormattedLastNumber;

            if (numberingSequenceInfos.HasGaps)
            {
                inUse += gapsFinder;
            }

            return inUse;
        }

        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// DecodeFromUI sets _hasErrors when an edited starting value cannot be parsed, which keeps
        /// the dialog open so the user can correct it.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            ApplyNumberSequencesDataGridChanges();
            if (_hasErrors)
            {
                return;
            }

            System.Windows.Window.GetWindow(this).DialogResult = true;
            System.Windows.Window.GetWindow(this).Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Window.GetWindow(this).DialogResult = false;
            System.Windows.Window.GetWindow(this).Close();
        }

#pragma warning disable IDE0060
        /// <summary>
        /// Edits are applied and the dialog closed before the template editor is opened, so that
        /// editor starts from the updated document.
        /// </summary>
        private void EditTemplateButton_Click(object sender, RoutedEventArgs e)
        {
            ApplyNumberSequencesDataGridChanges();
            System.Windows.Window.GetWindow(this).DialogResult = true;
            System.Windows.Window.GetWindow(this).Close();

            if (!HasTheTemplateEditorBehind)
            {
                if (UIApplication != null && NumberingSchema != null && NumberingSchema.Document != null)
                {
                    var template = new NumberingDialog(UIApplication, NumberingSchema.Document, NumberingSchema.Name);
                    template.ShowDialog();
                }
            }
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            ApplyNumberSequencesDataGridChanges();
        }

        /// <summary>
        /// Runs two passes in one transaction: first shifting changed starting values, then
        /// renaming changed partitions. Both passes find sequences by the names they had when
        /// loaded (SequenceName and InitialSequenceName), not by the edited name. A failure in
        /// either pass shows an error and rolls back everything, including shifts from the first
        /// pass.
        /// </summary>
        private void ApplyNumberSequencesDataGridChanges()
        {
            bool valuesHaveChanged = false;
            // Reset on every call, so only parse errors from this pass decide whether OK may close
            // the dialog.
            _hasErrors = false;

            NumberingSchema? numberingSchema = NumberingSchema;

            using (Transaction trans = new Transaction(RvtDocument))
            {
                trans.Start(Resource1.ShiftNumbersTransaction);
                try
                {
                    foreach (NumberingSequence item in NumberingSequences)
                    {
                        if (item.StartingValue != item.InitialStartingValue)
                        {
                            // For example, "AB" in letter mode or "28" in number mode both give 28
                            // here.
                            int decodedValue = DecodeFromUI(item.StartingValue);

                            // Values above the schema maximum are skipped without a message; 0 is
                            // the value DecodeFromUI returns after a parse error. Other valid rows
                            // are still shifted and committed.
                            if (decodedValue > NumberingSchema.MaximumStartingNumber || decodedValue == 0)
                            {
                                continue;
                            }

                            if (!(numberingSchema is null))
                            {
                                numberingSchema.ShiftNumbers(item.SequenceName, decodedValue);
                                valuesHaveChanged = true;
                            }
                        }
                    }
                }
                catch
                {
                    RevitCommandHandlers.ErrorMessageBox.Show(Resource1.String_ErrorShiftNumbers);
                    trans.RollBack();
                    return;
                }

                try
                {
                    foreach (NumberingSequence item in NumberingSequences)
                    {
                        // Read-only rows are skipped even if their name text was edited in the
                        // grid.
                        if (item.IsSequenceNameReadOnly)
                        {
                            continue;
                        }

                        if (item.SequenceNameUI != item.InitialSequenceNameUI)
                        {
                            if (!(numberingSchema is null))
                            {
                                numberingSchema.ChangePartitioningValue(item.InitialSequenceName, item.SequenceNameUI);
                                valuesHaveChanged = true;
                            }
                        }
                    }
                }
                catch
                {
                    RevitCommandHandlers.ErrorMessageBox.Show(Resource1.String_ErrorChangeSequenceName);
                    trans.RollBack();
                    return;
                }
                
                // When nothing changed, the using block disposes the started transaction without
                // committing it.
                if (valuesHaveChanged)
                {
                    trans.Commit();
                }
            }

            // Reloading resets every row's Initial* values to the new state, so the same edits are
            // not applied again on the next click.
            if (valuesHaveChanged)
            {
                PopulateNumberingSequences();
            }
        }

        /// <summary>
        /// Pending edits are applied first, which also reloads the grid; the selected rows captured
        /// above are the old objects and still carry any new name the user typed.
        /// </summary>
        private void RemoveGapsButton_Click(object sender, RoutedEventArgs e)
        {
            List<NumberingSequence> seletedItems = NumberingSequenceDataGrid.SelectedItems.OfType<NumberingSequence>().ToList();

            if (seletedItems == null || seletedItems.Count == 0)
            {
                return;
            }

            ApplyNumberSequencesDataGridChanges();
            NumberingSchema? numberingSchema = NumberingSchema;

            using (Transaction trans = new Transaction(RvtDocument))
            {
                trans.Start(Resource1.RemoveGapsTransaction);
                
                try
                {
                    foreach (NumberingSequence item in seletedItems)
                    {
                        // When the name was edited, the rename has just been committed, so the
                        // edited name is the one the schema now knows; otherwise the loaded name
                        // is used.
                        string sequenceName = item.IsSequenceNameReadOnly || item.SequenceNameUI == item.InitialSequenceNameUI
                            ? item.SequenceName : item.SequenceNameUI;
                        numberingSchema.RemoveGaps(sequenceName);
                    }

                    trans.Commit();
                }
                catch
                {
                    RevitCommandHandlers.ErrorMessageBox.Show(Resource1.String_ErrorRemovingGaps);
                    trans.RollBack();
                }

            }

            // Selection is cleared before the reload because the selected rows are about to be
            // replaced by new objects.
            NumberingSequenceDataGrid.UnselectAll();

            PopulateNumberingSequences();
        }

        /// <summary>
        /// Keeps a row when its displayed name contains the filter text, ignoring case; an empty
        /// filter keeps everything. Any other item passes only when the filter is empty.
        /// </summary>
        private bool FilterNumberingSequences(object item)
        {
            string? filterPartitionTextBoxText = FilterPartitionTextBox.Text;

            if (item is NumberingSequence numberingSequence)
            {
                if (string.IsNullOrEmpty(filterPartitionTextBoxText))
                {
                    return true;
                }

                return numberingSequence.SequenceNameUI.IndexOf(filterPartitionTextBoxText, StringComparison.OrdinalIgnoreCase) >= 0;
            }

            if (string.IsNullOrEmpty(filterPartitionTextBoxText))
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Letter mode counts A to Z with no zero digit, like spreadsheet columns. For 28: rem = 27
        /// % 26 = 1, giving 'B', then numValue = 27 / 26 = 1; next rem = 0, giving 'A', then
        /// numValue = 0, so the result is "AB". For 26: rem = 25, giving 'Z', and numValue = 1 / 26
        /// = 0, so the result is "Z".
        /// </summary>
        private string EncodeToUI(int numValue)
        {
            if (NumberingSchema.GetFormatting().AsCharacters)
            {
                string result = "";
                while (numValue > 0)
                {
                    int rem = (numValue - 1) % 26; // number value for the rightmost 'digit'.
                    char aChar = Convert.ToChar(Convert.ToInt32('A') + rem);
                    result = aChar + result; // prepend this digit.
                    // Subtracting rem before dividing keeps exact multiples of 26 from carrying an
                    // extra digit.
                    numValue = (numValue - rem) / 26; // moves us to the next digit to the left.
                }
                // The letter case only affects display; DecodeFromUI upper-cases its input before
                // reading it.
                if (NumberingSchema.GetFormatting().UppercaseCharacters)
                    return result;
                else
                    return result.ToLowerInvariant();
            }
            else
            {
                return numValue.ToString();
            }

        }

        /// <summary>
        /// Inverse of EncodeToUI, case-insensitive, so "ab" becomes 1*26+2=28. In either mode a
        /// parse failure sets _hasErrors, shows a message and returns 0, which Apply skips.
        /// </summary>
        private int DecodeFromUI(string value)
        {
            if (NumberingSchema.GetFormatting().AsCharacters)
            {
                value = value.ToUpperInvariant();
                int result = 0;
                try
                {
                    for (int i = 0; i < value.Length; i++)
                    {
                        if (value[i] < 'A' || value[i] > 'Z')
                        {
                            throw new FormatException();
                        }
                        // checked makes a value too long for an int throw OverflowException, which
                        // the catch below treats the same as a non-letter character.
                        result = checked(result * 26 + (value[i] - 'A' + 1));
                    }
                }
                catch
                {
                    _hasErrors = true;

                    RevitCommandHandlers.ErrorMessageBox.Show("Please insert only letters!");

                    return 0;
                }
                return result;
            }
            else
            {
                try
                {
                    return Int32.Parse(value);
                }
                catch
                {
                    // Not a valid number

                    _hasErrors = true;

                    RevitCommandHandlers.ErrorMessageBox.Show("Please insert only numbers!");

                    return 0;
                }
            }
        }

        /// <summary>
        /// The Remove Gaps button is enabled only while at least one selected row has gaps.
        /// </summary>
        private void NumberingSequenceDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            if (NumberingSequenceDataGrid.SelectedItems.Count == 0)
            {
                RemoveGapsButton.IsEnabled = false;
            }

            RemoveGapsButton.IsEnabled = false;

            List<NumberingSequence> seletedItems = NumberingSequenceDataGrid.SelectedItems.OfType<NumberingSequence>().ToList();

            foreach (NumberingSequence item in seletedItems)
            {
                if (item.HasGaps)
                {
                    RemoveGapsButton.IsEnabled = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Re-runs FilterNumberingSequences over every row, because the collection view does not
        /// re-filter by itself when the text changes.
        /// </summary>
        private void FilterPartitionTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            CollectionViewSource.GetDefaultView(NumberingSequences).Refresh();
        }
    }

    /// <summary>
    /// Holds the display strings for a parametric-rule window; the action text is joined to the
    /// localized checkbox label with one space.
    /// </summary>
    public class ParametricRuleStringDetails 
    {
        public string Title { get; set; } = "";
        public string WindowDescription { get; set; } = "";
        public string ActionByParameter { get; set; } = "";

        public ParametricRuleStringDetails(string title, string description, string windowAction)
        {
            Title = title;
            WindowDescription = description;
            ActionByParameter = windowAction + " " + Resource1.String_ParametricRuleParamCheckBox;
        }
    }
#pragma warning restore IDE0060
}
