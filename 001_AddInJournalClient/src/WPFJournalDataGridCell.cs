/*
 * Records edits to WPF DataGrid cells and replays them. When a cell is unselected, its text is
 * read by calling a non-public DataGridCell method through reflection and recorded as a
 * SetCellValue call. On replay, SetCellValue writes that text back. If the cell shows a TextBlock,
 * the text is set and its binding pushed to the source. Otherwise the owning DataGrid is found by
 * walking up the tree, the cell is made current and selected, and an edit is begun, then
 * committed, or cancelled if the commit fails.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace AddInJournalClient
{
    [JournalControlAttribute(typeof(DataGridCell))]
    public class WPFJournalDataGridCell : WPFJournalControl
    {
        /***********************************************************************************************************/

        public override void AddEventHandlers()
        {
            AddEventHandler(DataGridCell.UnselectedEvent, "OnUnselected");
        }

        public void OnUnselected(object sender, RoutedEventArgs e)
        {
            try
            {
                DataGridCell cell = Get<DataGridCell>();
                // The method is looked up by name. If the lookup finds nothing, Invoke throws and
                // the catch below writes the exception as a journal comment instead of recording a
                // value.
                object plantext = typeof(DataGridCell).GetMethod("GetPlainText",
                    System.Reflection.BindingFlags.Instance |
                    System.Reflection.BindingFlags.NonPublic).Invoke(cell, null);
                // A null cell text is journaled as an empty string, so replaying an empty cell
                // writes an empty string.
                if (string.IsNullOrEmpty((string)plantext))
                    plantext = string.Empty;
                Record("SetCellValue", plantext);
            }
            catch (Exception e1)
            {
                // Exceptions are written to the journal as comments, so a failure here does not
                // escape the event handler.
                JournalWriter.WriteComment(e1.ToString());
            }
        }

        public void SetCellValue(params string[] items)
        {
            // Called with no arguments, replay does nothing.
            if (items.Length < 1)
                return;
            DataGridCell cell = Get<DataGridCell>();
            TextBlock block = cell.Content as TextBlock;
            if (block != null)
                block.Text = Convert.ToString(items[0]);
            // If the content is not a TextBlock, or its text has no binding, control falls through
            // to the edit path below.
            BindingExpression expression = block != null ? block.GetBindingExpression(TextBlock.TextProperty) : null;
            if (expression != null)
                expression.UpdateSource();
            else
            {
                DataGrid dataGrid = GetAncestor<DataGrid>(cell);
                // DataGrid.BeginEdit edits the current cell, so this cell is made current and
                // selected first.
                dataGrid.CurrentCell = new DataGridCellInfo(cell);
                if (!dataGrid.SelectedCells.Contains(dataGrid.CurrentCell))
                    dataGrid.SelectedCells.Add(dataGrid.CurrentCell);
                if (dataGrid.BeginEdit())
                {
                    // Only a TextBox editor gets the text directly; any other editor is affected
                    // only through the binding group update below.
                    TextBox box = cell.Content as TextBox;
                    if (box != null)
                        box.Text = Convert.ToString(items[0]);
                    BindingGroup bindingGroup = cell.BindingGroup;
                    if (bindingGroup != null)
                    {
                        foreach (BindingExpressionBase bindingExpression in bindingGroup.BindingExpressions)
                        {
                            bindingExpression.UpdateSource();
                        }
                    }
                    // If the grid rejects the commit, for example on a validation failure, the
                    // edit is cancelled so the grid does not stay in edit mode.
                    if (!dataGrid.CommitEdit())
                        dataGrid.CancelEdit();
                }
            }
        }

        /// <summary>
        /// Starts at subElement itself and climbs visual parents, falling back to the logical
        /// Parent when there is no visual parent. Returns the first TAncestor found, or null at the
        /// top of the tree.
        /// </summary>
        private static TAncestor GetAncestor<TAncestor>(DependencyObject subElement)
                where TAncestor : DependencyObject
        {
            DependencyObject current = subElement;

            while (current != null)
            {
                if (current is TAncestor)
                {
                    return (TAncestor)current;
                }

                if (current == null)
                    return null;

                
                var parent = VisualTreeHelper.GetParent(current);

               
                if (parent == null)
                {
                    var currentFrameworkElement = current as FrameworkElement;
                    if (currentFrameworkElement != null)
                        parent = currentFrameworkElement.Parent;
                }
                current = parent;

               
            }

            return null;
        }
    }
}
