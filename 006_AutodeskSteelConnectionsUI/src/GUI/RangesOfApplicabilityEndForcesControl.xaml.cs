/*
 * Shows an editable grid of applicability-range parameters for the three end forces and three end
 * moments of the input member held as InputMemberData in the DataContext. The grid is rebuilt on
 * load, and again when the DataContext changes after load, with any pending edit committed first.
 * The handlers wired to these events start editing a writable cell and commit it when exactly one
 * cell is selected. Ending an edit clears the selection. The expander's open state is kept in a
 * static flag on RangesOfApplicabilityDataUI, so each rebuild restores it.
 */
using Autodesk.AdvanceSteel.ApplicabilityRanges;
using Autodesk.Revit.DB;
using static Autodesk.SteelConnectionsUI.SectionShapeUtils;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Autodesk.SteelConnectionsUI.GUI
{
    /// <summary>
    /// Interaction logic for RangesOfApplicabilityEndForcesControl.xaml
    /// </summary>
    public partial class RangesOfApplicabilityEndForcesControl : UserControl
    {
        public RangesOfApplicabilityEndForcesControl()
        {
            InitializeComponent();
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            PopulateMemberEndForces();
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsLoaded)
            {
                // Commits before repopulating so an edit in progress reaches the current
                // descriptors before ItemsSource is replaced.
                dgForcesParamsRange.CommitEdit();
                PopulateMemberEndForces();
            }
        }

        /// <summary>
        /// Populate rule applicability range options for member end forces
        /// </summary>
        private void PopulateMemberEndForces()
        {
            List<RangeParameterDescriptor> propsList = new List<RangeParameterDescriptor>();
            // When the DataContext is not InputMemberData, nothing below runs and the grid keeps
            // its previous items.
            InputMemberData inputMemberData = this.DataContext as InputMemberData;
            if (inputMemberData != null)
            {
                RangesOfApplicabilityDataUI rangesUi = inputMemberData.Parent.parent;
                var ranges = rangesUi.RangeTable.Rows.FirstOrDefault(row => row.Key == rangesUi.RangesListData.SelectedItem) as RuleApplicabilityRangeRow;
                // Forces parameters
                propsList.Add(new RangeParameterDescriptor(new RuleApplicabilityPropDesc(RuleApplicabilityPropertyId.kFx, Properties.Resources.RvtExtString_FX, SpecTypeId.Force), rangesUi, inputMemberData.InputMemberNumber));
                propsList.Add(new RangeParameterDescriptor(new RuleApplicabilityPropDesc(RuleApplicabilityPropertyId.kFy, Properties.Resources.RvtExtString_FY, SpecTypeId.Force), rangesUi, inputMemberData.InputMemberNumber));
                propsList.Add(new RangeParameterDescriptor(new RuleApplicabilityPropDesc(RuleApplicabilityPropertyId.kFz, Properties.Resources.RvtExtString_FZ, SpecTypeId.Force), rangesUi, inputMemberData.InputMemberNumber));
                // The moment rows use SpecTypeId.Moment, while the force rows above use
                // SpecTypeId.Force, so each row carries its own unit kind. Every row shares
                // rangesUi and the member number.
                propsList.Add(new RangeParameterDescriptor(new RuleApplicabilityPropDesc(RuleApplicabilityPropertyId.kMx, Properties.Resources.RvtExtString_MX, SpecTypeId.Moment), rangesUi, inputMemberData.InputMemberNumber));
                propsList.Add(new RangeParameterDescriptor(new RuleApplicabilityPropDesc(RuleApplicabilityPropertyId.kMy, Properties.Resources.RvtExtString_MY, SpecTypeId.Moment), rangesUi, inputMemberData.InputMemberNumber));
                propsList.Add(new RangeParameterDescriptor(new RuleApplicabilityPropDesc(RuleApplicabilityPropertyId.kMz, Properties.Resources.RvtExtString_MZ, SpecTypeId.Moment), rangesUi, inputMemberData.InputMemberNumber));

                // A new list is assigned on every call, so the grid rebinds to fresh descriptors
                // rather than updating old ones.
                this.dgForcesParamsRange.ItemsSource = propsList;
                // Restores the state that Expander_Toggle saved, which may have been set in
                // another instance, since the flag is static.
                ExpanderForces.IsExpanded = RangesOfApplicabilityDataUI.MemberEndForcesExpanded;
            }
            
        }

        /// <summary>
        /// Handle cell selected event
        /// </summary>
        private void DataGrid_BeginCellEdit(object sender, RoutedEventArgs e)
        {
            DataGridCell cell = e.OriginalSource as DataGridCell;
            DataGrid grid = sender as DataGrid;
            if (null != grid)
            {
                // Read-only cells are skipped, and so are cells already editing, so an open edit
                // is not restarted.
                if (cell != null && !cell.IsReadOnly && !cell.IsEditing)
                {
                    grid.BeginEdit(e);
                }
            }
        }

        /// <summary>
        /// Handle cell unselected event
        /// </summary>
        private void DataGrid_EndCellEdit(object sender, RoutedEventArgs e)
        {
            DataGridCell cell = e.OriginalSource as DataGridCell;
            DataGrid grid = sender as DataGrid;
            if (null != grid)
            {
                // Commits only when exactly one cell is selected; with several cells selected, the
                // edit stays open.
                if (cell != null && !cell.IsReadOnly && cell.IsEditing && grid.SelectedCells.Count == 1)
                {
                    grid.CommitEdit();
                }
            }
        }

        private void dgForcesParamsRange_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Tags rows by their current position, for example the third row gets
            // "ForcesGrid_Row2".
            e.Row.Tag = "ForcesGrid_Row" + e.Row.GetIndex();
        }

        private void dgForcesParamsRange_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Every edit ending clears the grid's selection, whether the edit is committed or
            // cancelled.
            dgForcesParamsRange.UnselectAllCells();
        }

        private void Expander_Toggle(object sender, RoutedEventArgs e)
        {
            if (sender != null && sender is Expander)
            {
                Expander exp = sender as Expander;
                // Only the expander named ExpanderForces updates the static flag that
                // PopulateMemberEndForces reads back.
                if (exp.Name == "ExpanderForces")
                    RangesOfApplicabilityDataUI.MemberEndForcesExpanded = exp.IsExpanded;
            }
        }

    }

}
