/*
 * Sums the stored Revit member forces of one or more structural members into two running totals,
 * one per member end, shows them in an editable six-row grid, and maps the edited values back onto
 * each member's forces. UpdateData adds one member to the totals per call. UpdateDialog reads both
 * totals to build the rows, so at least one UpdateData call must come before it. When validation
 * passes, OnOKClick rebuilds both totals from the rows and sets DialogResult, and
 * getModifiedMemberForces then maps those totals onto a member's original list. The grid also
 * takes tab-separated clipboard paste, refuses edits of disabled cells and checks typed numbers
 * with DoubleValidationRule.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using MemberForcesUI.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MemberForcesUI
{

    /// <summary>
    /// class that contains methods for validating doubles. Indicates that the input can be converted to a double.
    /// </summary>
    public class DoubleValidationRule : ValidationRule
    {
        /// <summary>
        /// The value is cast to string, so the text is checked as typed; the culture argument is
        /// not used.
        /// </summary>
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            // Accepts an optional leading minus, one or more digits and an optional fraction with
            // at least one digit: "-12.5" and "7" pass, while "1.", ".5", "+3", "1,5" and "1e3"
            // fail.
            System.Text.RegularExpressions.Regex check = new System.Text.RegularExpressions.Regex(@"^-?[0-9]\d*(\.\d+)?$");
            if (!check.IsMatch((string)value))
                return new ValidationResult(false, Resources.StringIncorectValue);
            else
                return new ValidationResult(true, null);
        }
    }




    /// <summary>
    /// The class that contains methods for the user interface display in revit. 
    /// </summary>
    public partial class MemberForcesDialog : Autodesk.UI.Windows.ChildWindow
    {
        /// <summary>
        /// Grid rows in the fixed order Fx, Fy, Fz, Mx, My, Mz; OnOKClick reads them back by the
        /// indexes 0 to 5, so the order built in UpdateDialog must stay the same.
        /// </summary>
        public List<PhysicalQuantitie> PhysicalQuantitieList { get; private set; }
        /// <summary>
        /// Running total for the start (bottom) ends of every member passed to UpdateData;
        /// OnOKClick replaces it with the edited grid values.
        /// </summary>
        private MemberForces _mfStart;
        /// <summary>
        /// Running total for the end (top) ends, kept in step with the start total.
        /// </summary>
        private MemberForces _mfEnd;
        /// <summary>
        /// Help topic id given to the constructor and used by OnContextHelp.
        /// </summary>
        private string m_contextualHelpId;

        private Category _dialogCategory;

        public string StartColumnHeader { get; set; }

        public string EndColumnHeader { get; set; }

        /// <summary>
        /// Setting the category also picks the two column header texts: bottom/top for columns,
        /// start/end for beams, and both joined with "/" for any other value.
        /// </summary>
        private Category DialogCategory
        {
            set
            {
                if (value == Category.Column)
                {
                    StartColumnHeader = Properties.Resources.StringBottom;
                    EndColumnHeader = Properties.Resources.StringTop;
                }
                else if (value == Category.Beam)
                {
                    StartColumnHeader = Properties.Resources.StringStart;
                    EndColumnHeader = Properties.Resources.StringEnd;
                }
                else
                {
                    StartColumnHeader = Properties.Resources.StringStart + "/" + Properties.Resources.StringBottom;
                    EndColumnHeader = Properties.Resources.StringEnd + "/" + Properties.Resources.StringTop;
                }
                _dialogCategory = value;
            }
            get { return _dialogCategory; }
        }

        /// <summary>
        /// enumeration for MemberForces categories
        /// </summary>
        public enum Category
        {
            /// <summary>
            /// Initial value only; every branch of UpdateData replaces it with Beam, Column or
            /// Multi.
            /// </summary>
            None,
            Beam,
            Column,
            /// <summary>
            /// Chosen when the members passed in mix analytical columns with other categories.
            /// </summary>
            Multi
        }
        /// <summary>
        /// auxiliary class constructor for initializing the main dialog components
        /// </summary>
        public MemberForcesDialog(string contextualHelpId)
        {
            InitializeComponent();
            this.m_contextualHelpId = contextualHelpId;
            // Bindings resolve against this dialog's own properties, such as PhysicalQuantitieList
            // and the header texts.
            DataContext = this;
            this.PreviewKeyDown += new KeyEventHandler(HandleEsc);
            PhysicalQuantitieList = new List<PhysicalQuantitie>();
            // Assigned to the field rather than the property, so the header texts stay unset until
            // the first UpdateData call.
            _dialogCategory = Category.None;
        }

        /// <summary>
        /// A method that updates date to Memberforces  <see cref="MemberForces"/>
        /// </summary>
        public void UpdateData(IList<Autodesk.Revit.DB.Structure.MemberForces> mfs, IList<ReleaseConditions> rcs, Autodesk.Revit.DB.Category category)
        {
            // && binds tighter than ||, so the category becomes Multi when a column arrives after
            // beams or a non-column after columns; otherwise it follows the incoming category.
            // Example: a beam, then a column, gives Beam after the first call and Multi after the
            // second.
            if(DialogCategory == Category.Beam && category.BuiltInCategory == BuiltInCategory.OST_ColumnAnalytical || 
                DialogCategory == Category.Column && category.BuiltInCategory != BuiltInCategory.OST_ColumnAnalytical)
            {
                DialogCategory = Category.Multi;
            }
            else if (category.BuiltInCategory == BuiltInCategory.OST_ColumnAnalytical)
            {
                DialogCategory = Category.Column;
            }
            else
            {
                DialogCategory = Category.Beam;
            }
            
            // With no stored forces, a zero MemberForces is still added to each total, so both
            // totals exist afterwards and UpdateDialog can read them; the two ReleaseConditions
            // differ only in their first argument.
            if (mfs.Count == 0)
            {
                ReleaseConditions leftRc = new ReleaseConditions(true, false, false, false, false, false, false);
                MemberForces leftMemberForces = new MemberForces(true, new XYZ(0, 0, 0), new XYZ(0, 0, 0),leftRc);
                if (_mfStart != null)
                    _mfStart += leftMemberForces;
                else
                    _mfStart = leftMemberForces;

                ReleaseConditions rightRc = new ReleaseConditions(false, false, false, false, false, false, false);
                MemberForces rightMemberForces = new MemberForces(false, new XYZ(0, 0, 0), new XYZ(0, 0, 0), rightRc);
                if (_mfEnd != null)
                    _mfEnd += rightMemberForces;
                else
                    _mfEnd = rightMemberForces;

            }
            else if (mfs.Count == 1 && (rcs.Count == 1 || rcs.Count == 2))
            {
                // With two release conditions, ownRc is the one whose Start flag matches the
                // stored end and otherRc the other; when only one is given, or no match is found,
                // rcs[0] is used.
                var ownRc = rcs.Count == 1 ? rcs[0] : (rcs.Where(x => x.Start == mfs[0].Start).FirstOrDefault() ?? rcs[0]);
                // The stored force goes to the start total only when both it and ownRc are flagged
                // as start; otherwise it is added to the end total, and the zero filler goes to
                // the start total.
                var otherRc = rcs.Count == 1 ? rcs[0] : (rcs.Where(x => x.Start != mfs[0].Start).FirstOrDefault() ?? rcs[0]);

                // With only one stored end, the other end is filled with zeros that carry the other
                // end's release conditions, or the same ones when only one is stored. This way both
                // totals receive a contribution from every member.
                if (mfs[0].Start && ownRc.Start)
                {
                    if (_mfStart == null)
                        _mfStart = new MemberForces(mfs[0], ownRc);
                    else
                        _mfStart = _mfStart + new MemberForces(mfs[0], ownRc);

                    MemberForces rightMemberForces = new MemberForces(false, new XYZ(0, 0, 0), new XYZ(0, 0, 0), otherRc);
                    if (_mfEnd != null)
                        _mfEnd = _mfEnd + rightMemberForces;
                    else
                        _mfEnd = rightMemberForces;

                }
                else
                {
                    if (_mfEnd == null)
                        _mfEnd = new MemberForces(mfs[0], ownRc);
                    else
                        _mfEnd = _mfEnd + new MemberForces(mfs[0], ownRc);

                    MemberForces rightMemberForces = new MemberForces(true, new XYZ(0, 0, 0), new XYZ(0, 0, 0), otherRc);
                    if (_mfStart != null)
                        _mfStart = _mfStart + rightMemberForces;
                    else
                        _mfStart = rightMemberForces;

                }
            }
            else if (mfs.Count > 2)
            {
                throw new ArgumentException("List is too big.", "self");
            }
            else
            {

                // Reads both mfs[0] and mfs[1], so this branch expects two stored ends; the Start
                // flag of mfs[0] decides which entry feeds the start total, and the other entry
                // feeds the end total.
                if (mfs[0].Start)
                {
                    // Here rightRc is the condition flagged Start and pairs with the start total,
                    // and leftRc is the other; FirstOrDefault yields null when no entry carries
                    // that flag.
                    var rightRc = rcs.Where(x => x.Start).FirstOrDefault();
                    var leftRc = rcs.Where(x => !x.Start).FirstOrDefault();
                    if (_mfStart == null)
                        _mfStart = new MemberForces(mfs[0], rightRc);
                    else
                        _mfStart = _mfStart + new MemberForces(mfs[0], rightRc);

                    if (_mfEnd == null)
                        _mfEnd = new MemberForces(mfs[1], leftRc);
                    else
                        _mfEnd = _mfEnd + new MemberForces(mfs[1], leftRc);
                }

                else
                {
                    // Here the start total receives mfs[1] with the condition flagged Start, and
                    // the end total receives mfs[0] with the non-start one.
                    var leftRc = rcs.Where(x => x.Start).FirstOrDefault();
                    var rightRc = rcs.Where(x => !x.Start).FirstOrDefault();
                    if (_mfStart == null)
                        _mfStart = new MemberForces(mfs[1], leftRc);
                    else
                        _mfStart = _mfStart + new MemberForces(mfs[1], leftRc);

                    if (_mfEnd == null)
                        _mfEnd = new MemberForces(mfs[0], rightRc);
                    else
                        _mfEnd = _mfEnd + new MemberForces(mfs[0], rightRc);
                }
            }
        }
        /// <summary>
        /// A method that updates date to Dialog  <see cref="UpdateDialog"/>
        /// </summary>
        public void UpdateDialog(Units units)
        {
            // Each row pairs the start and end components with their status flags, tagged as a
            // force or moment spec and given the units. Rows are appended, so a second call would
            // add six more rows after the first six.
            PhysicalQuantitieList.Add(new PhysicalQuantitie(Properties.Resources.StringFx, _mfStart.Force.X , _mfStart.ForceStatus.X, _mfEnd.Force.X, _mfEnd.ForceStatus.X, SpecTypeId.Force, units));
            PhysicalQuantitieList.Add(new PhysicalQuantitie(Properties.Resources.StringFy, _mfStart.Force.Y, _mfStart.ForceStatus.Y, _mfEnd.Force.Y, _mfEnd.ForceStatus.Y, SpecTypeId.Force, units));
            PhysicalQuantitieList.Add(new PhysicalQuantitie(Properties.Resources.StringFz, _mfStart.Force.Z, _mfStart.ForceStatus.Z, _mfEnd.Force.Z, _mfEnd.ForceStatus.Z, SpecTypeId.Force, units));
            PhysicalQuantitieList.Add(new PhysicalQuantitie(Properties.Resources.StringMx, _mfStart.Moment.X, _mfStart.MomentStatus.X, _mfEnd.Moment.X, _mfEnd.MomentStatus.X, SpecTypeId.Moment, units));
            PhysicalQuantitieList.Add(new PhysicalQuantitie(Properties.Resources.StringMy, _mfStart.Moment.Y, _mfStart.MomentStatus.Y, _mfEnd.Moment.Y, _mfEnd.MomentStatus.Y, SpecTypeId.Moment, units));
            PhysicalQuantitieList.Add(new PhysicalQuantitie(Properties.Resources.StringMz, _mfStart.Moment.Z, _mfStart.MomentStatus.Z,_mfEnd.Moment.Z, _mfEnd.MomentStatus.Z, SpecTypeId.Moment, units));

        }

        /// <summary>
        /// Escape closes without setting DialogResult, so the result seen afterwards matches
        /// Cancel.
        /// </summary>
        private void HandleEsc(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        //event handler is triggered when button OK pressed
        private void OnOKClick(object sender, RoutedEventArgs e)
        {
            // Walks the whole visual tree first; if any bound control still reports a validation
            // error, its message is shown and the dialog stays open.
            if (ValidateControls(this))
            {
                try
                {
                    // Both totals are rebuilt from the grid rows alone, with no release conditions
                    // passed, replacing the sums built in UpdateData; each cell's IsMulti flag
                    // becomes the matching status component.
                    _mfStart = new MemberForces(true, new XYZ(PhysicalQuantitieList[0].Start.Value, PhysicalQuantitieList[1].Start.Value, PhysicalQuantitieList[2].Start.Value), new XYZ(PhysicalQuantitieList[3].Start.Value, PhysicalQuantitieList[4].Start.Value, PhysicalQuantitieList[5].Start.Value));
                    _mfStart.ForceStatus.X = PhysicalQuantitieList[0].Start.IsMulti;
                    _mfStart.ForceStatus.Y = PhysicalQuantitieList[1].Start.IsMulti;
                    _mfStart.ForceStatus.Z = PhysicalQuantitieList[2].Start.IsMulti;
                    _mfStart.MomentStatus.X = PhysicalQuantitieList[3].Start.IsMulti;
                    _mfStart.MomentStatus.Y = PhysicalQuantitieList[4].Start.IsMulti;
                    _mfStart.MomentStatus.Z = PhysicalQuantitieList[5].Start.IsMulti;
                    _mfEnd = new MemberForces(false, new XYZ(PhysicalQuantitieList[0].End.Value, PhysicalQuantitieList[1].End.Value, PhysicalQuantitieList[2].End.Value), new XYZ(PhysicalQuantitieList[3].End.Value, PhysicalQuantitieList[4].End.Value, PhysicalQuantitieList[5].End.Value));
                    _mfEnd.ForceStatus.X = PhysicalQuantitieList[0].End.IsMulti;
                    _mfEnd.ForceStatus.Y = PhysicalQuantitieList[1].End.IsMulti;
                    _mfEnd.ForceStatus.Z = PhysicalQuantitieList[2].End.IsMulti;
                    _mfEnd.MomentStatus.X = PhysicalQuantitieList[3].End.IsMulti;
                    _mfEnd.MomentStatus.Y = PhysicalQuantitieList[4].End.IsMulti;
                    _mfEnd.MomentStatus.Z = PhysicalQuantitieList[5].End.IsMulti;
                }
                catch (Exception)
                {
                    // When a step throws, the totals may be partly rebuilt, and the window stays
                    // open without a result.
                    ErrorMessageBox.Show("Error apllying changes");
                    return;
                }
                // DialogResult is set to true only after both totals have been rebuilt.
                this.DialogResult = true;
                this.Close();
            }

        }

        //event handler is triggered when button cancel pressed
        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// A method that updates MemberForce list  <see cref="getModifiedMemberForces"/>
        /// </summary>
        public IList<Autodesk.Revit.DB.Structure.MemberForces> getModifiedMemberForces(IList<Autodesk.Revit.DB.Structure.MemberForces> mfs)
        {
            // Returns null for more than two stored ends. Otherwise each stored end is rebuilt
            // from the matching edited total, through updateModifiedForce and updateModifiedMoment
            // applied to that end's original force and moment.
            if (mfs.Count > 2)
                return null;
            else
            {
                List<Autodesk.Revit.DB.Structure.MemberForces> memberForces = new List<Autodesk.Revit.DB.Structure.MemberForces>();
                switch (mfs.Count)
                {
                    // No stored ends: both edited totals are returned as they stand, start first.
                    case 0:
                        memberForces.Add(_mfStart);
                        memberForces.Add(_mfEnd);
                        break;
                    // One stored end: that end is rebuilt and the other slot takes the edited
                    // total unchanged; the start entry always comes first.
                    case 1:
                        if (mfs[0].Start)
                        {
                            memberForces.Add(new Autodesk.Revit.DB.Structure.MemberForces(_mfStart.Start, _mfStart.updateModifiedForce(mfs[0].Force), _mfStart.updateModifiedMoment(mfs[0].Moment)));
                            memberForces.Add(_mfEnd);
                        }
                        else
                        {
                            memberForces.Add(_mfStart);
                            memberForces.Add(new Autodesk.Revit.DB.Structure.MemberForces(_mfEnd.Start, _mfEnd.updateModifiedForce(mfs[0].Force), _mfEnd.updateModifiedMoment(mfs[0].Moment)));
                        }
                        break;
                    // Two stored ends: the result keeps the order of the input list, and each
                    // entry is rebuilt from the total that matches its Start flag.
                    case 2:
                        foreach (var mf in mfs)
                        {
                            if (mf.Start)
                            {
                                memberForces.Add(new Autodesk.Revit.DB.Structure.MemberForces(_mfStart.Start, _mfStart.updateModifiedForce(mf.Force), _mfStart.updateModifiedMoment(mf.Moment)));
                            }
                            if (!mf.Start)
                            {
                                memberForces.Add(new Autodesk.Revit.DB.Structure.MemberForces(_mfEnd.Start, _mfEnd.updateModifiedForce(mf.Force), _mfEnd.updateModifiedMoment(mf.Moment)));
                            }
                        }
                        break;
                }
                return memberForces;
            }
        }
        protected override bool OnContextHelp()
        {
            // Opens the compiled help file at the topic id given to the constructor, then returns
            // true.
            ContextualHelp contextualHelp = new ContextualHelp(ContextualHelpType.ChmFile, this.m_contextualHelpId);
            contextualHelp.Launch();
            return true;
        }

        private void mForceTable_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Each row's Tag holds its index as text, such as "0" for the first row.
            e.Row.Tag = e.Row.GetIndex().ToString();
        }

        private void mForceTable_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            mForceTable.UnselectAllCells();
            System.Windows.Controls.TextBox cellContent = e.EditingElement as System.Windows.Controls.TextBox;
            // An emptied cell is set to "0" before the edit commits, so it passes
            // DoubleValidationRule, whose pattern needs at least one digit.
            if (string.IsNullOrEmpty(cellContent.Text))
            {
                cellContent.Text = Convert.ToString(0);
            }
        }

        /// <summary>
        /// Depth-first over the visual tree, stopping at the first element with a validation error.
        /// That element's first error is shown, and it gets focus if it is a Control. Returns true
        /// only when nothing in the subtree has an error.
        /// </summary>
        private static bool ValidateControls(DependencyObject obj)
        {
            if (Validation.GetHasError(obj))
            {

                var errors = Validation.GetErrors(obj);
                if (errors.Count > 0)
                {
                    ValidationError error = Validation.GetErrors(obj)[0];
                    if (error.ErrorContent != null)
                    {
                        ErrorMessageBox.Show(error.ErrorContent.ToString());
                    }
                }
                var uiElt = obj as System.Windows.Controls.Control;
                if (uiElt != null)
                    uiElt.Focus();

                return false;
            }

            for (var i = 0; i != VisualTreeHelper.GetChildrenCount(obj); ++i)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (!ValidateControls(child))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Pastes tab-separated clipboard text into the grid, starting at the first selected cell's
        /// row and the current cell's column.
        /// </summary>
        private void PasteCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                string rowText = (string)System.Windows.Forms.Clipboard.GetData(DataFormats.Text);
                if (mForceTable.SelectedCells.Count == 0)
                    return;

                // Splits rows on '\n' and cells on '\t', drops a trailing '\r' from each cell and
                // removes rows whose cells are all empty. Example: "1\t2\r\n3\t4\r\n" gives
                // [["1","2"],["3","4"]], and the empty piece after the last newline is dropped.
                string[][] clipboardData = rowText.Split(new[] { '\n' }).Select(row => row.Split(new[] { '\t' })
                        .Select(cell => cell.Length > 0 && cell[cell.Length - 1] == '\r' ? cell.Substring(0, cell.Length - 1) : cell).ToArray()).Where(a => a.Any(b => b.Length > 0)).ToArray();

                int start = mForceTable.ItemContainerGenerator.IndexFromContainer(mForceTable.ItemContainerGenerator.ContainerFromItem(mForceTable.SelectedCells[0].Item));

                int rowsToPaste = mForceTable.SelectedCells.Count;
                if (clipboardData.Rank > 0)
                {
                    // Rows are capped by the rows left from the current item: two clipboard rows
                    // pasted at item 4 of 6 gives min(2, 6 - 4) = 2.
                    rowsToPaste = Math.Min(clipboardData.GetLength(0), mForceTable.Items.Count - mForceTable.Items.IndexOf(mForceTable.CurrentItem));
                }

                // Only rows whose containers exist are kept, since ContainerFromIndex returns null
                // for rows not yet generated.
                DataGridRow[] tableRows = Enumerable.Range(start, Math.Min(mForceTable.Items.Count, rowsToPaste)).Select(rowIndex => mForceTable.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow).Where(a => a != null).ToArray();

                // Columns in on-screen order from the current cell's column, taking as many as the
                // widest clipboard row has cells.
                DataGridColumn[] tableColumns = mForceTable.Columns.OrderBy(column => column.DisplayIndex).SkipWhile(column => column != mForceTable.CurrentCell.Column).Take(clipboardData.Max(row => row.Length)).ToArray();

                int columnsToPaste = tableColumns.Length;
                if (clipboardData[0].Rank > 0)
                {
                    // The column count is capped by the first clipboard row's length and by the
                    // columns left from the current column.
                    columnsToPaste = Math.Min(clipboardData[0].GetLength(0), mForceTable.Columns.Count - mForceTable.Columns.IndexOf(mForceTable.CurrentColumn));
                }

                for (int rowIndex = 0; rowIndex < rowsToPaste; rowIndex++)
                {

                    // The modulo reuses clipboard rows from the top when more rows are pasted than
                    // the clipboard holds.
                    string[] rowData = clipboardData[rowIndex % clipboardData.Length];

                    for (int columnIndex = 0; columnIndex < columnsToPaste; columnIndex++)
                    {

                        // Missing or empty cells are skipped, so the grid keeps its existing value
                        // there.
                        string cellData = columnIndex >= rowData.Length ? "" : rowData[columnIndex];
                        if (!cellData.Equals(""))
                            tableColumns[columnIndex].OnPastingCellClipboardContent(tableRows[rowIndex].Item, cellData);

                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void PasteCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Paste is always enabled; PasteCommand_Executed returns on its own when no cell is
            // selected.
            e.CanExecute = true;
        }

        private void mForceTable_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // The target cell is found in the row's cells presenter by the column's display index,
            // and the edit is cancelled when that cell is disabled.
            System.Windows.Controls.Primitives.DataGridCellsPresenter dataGridCellsPresenter = GetVisualChild<System.Windows.Controls.Primitives.DataGridCellsPresenter>(e.Row);
            if (dataGridCellsPresenter != null)
            {
                if (dataGridCellsPresenter.ItemContainerGenerator.ContainerFromIndex(e.Column.DisplayIndex) is DataGridCell dataGridCell)
                {
                    if (!dataGridCell.IsEnabled)
                        e.Cancel = true;
                }
            }
        }

        private void buttonOk_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Clears the cell selection in the preview phase of the mouse press, before the OK
            // button raises its click.
            mForceTable.UnselectAllCells();
        }
    }

    /// <summary>
    /// class with method show message
    /// </summary>
    public static class ErrorMessageBox
    {
        /// <summary>
        /// Show message 
        /// </summary>
        public static void Show(string errorMessage)
        {
            // Shows a Revit TaskDialog titled "Revit" with the message as its main instruction;
            // TitleAutoPrefix false keeps the title as given, without an automatic prefix.
            TaskDialog tb = new TaskDialog("Revit");
            tb.MainInstruction = errorMessage;
            tb.TitleAutoPrefix = false;
            tb.Show();
        }
    }
}
