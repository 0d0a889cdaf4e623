/*
 * Journals user actions on a DataGridView and replays them. The handlers registered in
 * AddEventHandlers run only while IsControlFocused(true) holds. They turn header mouse presses,
 * button-cell clicks, value edits and current-cell moves into Record calls carrying a name plus
 * header text, indices, button and click count. Each recorded name matches a private method below
 * that takes the same values back as strings, locates the cell, scrolls it into view, picks a
 * client point that hit-tests to that cell and drives it through ControlMouse, or edits the value
 * directly. Every handler catches exceptions and writes them to the journal as comments.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AddInJournalClient
{
    internal class WinformJournalDataGridView : WinformJournalControl
    {
        public override void AddEventHandlers()
        {
            // Each pair maps a grid event to the handler method of the second name, defined below.
            AddEventHandler("CellMouseDown", "OnCellMouseDown");
            AddEventHandler("CellMouseUp", "OnCellMouseUp");
            AddEventHandler("CellValueChanged", "OnCellValueChanged");
            AddEventHandler("CellMouseClick", "OnCellMouseClick");
            AddEventHandler("CurrentCellChanged", "OnCurrentCellChanged");
        }

        /// <summary>
        /// Gets called when the mouse is pressed anywhere inside this DataGridView.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCellMouseDown(Object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                // Nothing is journaled unless IsControlFocused(true) returns true.
                if (!IsControlFocused(true))
                    return;

                // DataGridView marks header positions with index -1, so a press on a data cell
                // (both indices 0 or more) matches none of the branches and records nothing here.
                DataGridView dg = Get<DataGridView>();
                // 1. TopLeftHeaderCell
                if (e.ColumnIndex == -1 && e.RowIndex == -1)
                {
                    DataGridViewCell cell = dg.TopLeftHeaderCell;
                    // Only the button and click count are stored, because there is a single
                    // top-left cell.
                    Record("TopLeftHeaderCellMouseDown", e.Button, e.Clicks);
                }
                // 2. RowHeaderCell
                else if (e.ColumnIndex == -1)
                {
                    // For example, a left single press on the header of row 3 records
                    // RowHeaderCellMouseDown with 3, Left, 1.
                    Record("RowHeaderCellMouseDown", e.RowIndex, e.Button, e.Clicks);
                }
                // 3. ColumnHeaderCell
                else if (e.RowIndex == -1)
                {
                    DataGridViewColumn column = Get<DataGridView>().Columns[e.ColumnIndex];
                    // The header text is recorded next to the index, but the replay method locates
                    // the column by index alone.
                    Record("ColumnHeaderCellMouseDown", column.HeaderText, e.ColumnIndex, e.Button, e.Clicks);
                }
            }
            catch (Exception ex)
            {
                // Any failure while building the record becomes a journal comment instead of an
                // exception in the grid's event.
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        /// <summary>
        /// Gets called when the mouse is released anywhere inside this DataGridView.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCellMouseUp(Object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                // Since this may be a dropped-down grid for a combo cell, check that we still are in focus
                if (!IsControlFocused(true))
                    return;

                DataGridView dg = Get<DataGridView>();
                // 1. TopLeftHeaderCell
                if (e.ColumnIndex == -1 && e.RowIndex == -1)
                {
                    DataGridViewCell cell = dg.TopLeftHeaderCell;
                    // Mouse-up records carry no click count, since CellMouseUpLocal does not use
                    // one.
                    Record("TopLeftHeaderCellMouseUp", e.Button);
                }
                // 2. RowHeaderCell
                else if (e.ColumnIndex == -1)
                {
                    Record("RowHeaderCellMouseUp", e.RowIndex, e.Button);
                }
                // 3. ColumnHeaderCell
                else if (e.RowIndex == -1)
                {
                    DataGridViewColumn column = Get<DataGridView>().Columns[e.ColumnIndex];
                    // The mouse-up record has the same shape as the mouse-down record but without
                    // the click count.
                    Record("ColumnHeaderCellMouseUp", column.HeaderText, e.ColumnIndex, e.Button);
                }
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        /// <summary>
        /// Gets called when the mouse is clicked on a cell inside this DataGridView; only button cells are recorded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCellMouseClick(Object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                if (!IsControlFocused(true))
                    return;

                // Header rows and columns are skipped here because header presses are journaled by
                // the down and up handlers.
                if (e.RowIndex == -1 || e.ColumnIndex == -1)
                    return;

                DataGridViewColumn column = Get<DataGridView>().Columns[e.ColumnIndex];
                // The test uses the column's declared CellType, so columns whose cell type is
                // DataGridViewButtonCell or a subclass of it qualify.
                if (typeof(DataGridViewButtonCell).IsAssignableFrom(column.CellType))
                {
                    Record("ButtonCellMouseClick", column.HeaderText, e.ColumnIndex, e.RowIndex, e.Button);
                }
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        /// <summary>
        /// Gets called when a value of cell inside this DataGridView has been changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCellValueChanged(Object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (!IsControlFocused(true))
                    return;

                // A change reported for a header cell (index -1) is not journaled.
                if (e.RowIndex == -1 || e.ColumnIndex == -1)
                    return;

                DataGridView dg = Get<DataGridView>();
                // A change while the grid has no current cell or current row is skipped.
                if (dg.CurrentCell == null || dg.CurrentRow == null)
                    return;
                    
                DataGridViewColumn column = dg.Columns[e.ColumnIndex];
                DataGridViewCell cell = dg[e.ColumnIndex, e.RowIndex];
                // Read-only and hidden cells are not recorded, so replay only has to write to
                // editable cells it can show.
                if (cell == null || cell.ReadOnly || !cell.Visible)
                    return;

                // Use AccessibilityObject to get the cell value as text.
                AccessibleObject ao = cell.AccessibilityObject;
                // The accessible Value yields the cell's value as a string, which ChangeCellValue
                // can write back through an editing control or the same accessible object.
                String val = ao.Value;

                // For example, typing 42 into column 1, row 0 under the header Qty records
                // ChangeCellValue with Qty, 1, 0, "42".
                Record("ChangeCellValue", column.HeaderText, e.ColumnIndex, e.RowIndex, val);
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        /// <summary>
        /// This method is called when the current DataGridViewCell moves to a different cell.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCurrentCellChanged(Object sender, EventArgs e)
        {
            try
            {
                if (!IsControlFocused(true))
                    return;

                DataGridView dg = Get<DataGridView>();
                // CurrentCell can become null, for example when the grid is emptied, and that move
                // is not recorded.
                if (dg.CurrentCell == null)
                    return;

                DataGridViewCell cell = dg.CurrentCell;
                DataGridViewColumn column = cell.OwningColumn;

                // Moving to column 2, row 5 records SelectCell with that column's header text, 2
                // and 5.
                Record("SelectCell", column.HeaderText, cell.ColumnIndex, cell.RowIndex);
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        #region Local Control Move

        /// <summary>
        /// Returns the midpoint of the cell's display rectangle in grid client coordinates. For
        /// Left 100, Right 200, Top 40, Bottom 62 it gives (150, 51). If the hit test lands on
        /// another cell, a fatal error is written, but the point is still returned.
        /// </summary>
        private Point ComputeCellCenterLocal(DataGridViewCell cell)
        {
            DataGridView dg = Get<DataGridView>();
            Rectangle visibleCellRect = dg.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, false);
            int x = (visibleCellRect.Left + visibleCellRect.Right) / 2;
            int y = (visibleCellRect.Top + visibleCellRect.Bottom) / 2;
            DataGridView.HitTestInfo hitTestInfo = dg.HitTest(x, y);

            if (hitTestInfo.ColumnIndex != cell.ColumnIndex || hitTestInfo.RowIndex != cell.RowIndex)
            {
                JournalWriter.WriteFatalError("Fail to compute DataGridView Cell Center.");
            }

            return new Point(x, y);
        }

        /// <summary>
        /// Aims at a quarter of the width from the left and at mid height: for Left 100, Width 100,
        /// Top 40, Height 22 this gives (125, 51). The hit-test check is the same as in
        /// ComputeCellCenterLocal.
        /// </summary>
        private Point ComputeCellMouseBestLocal(DataGridViewCell cell)
        {
            DataGridView dg = Get<DataGridView>();
            Rectangle visibleCellRect = dg.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, false);
            int x = visibleCellRect.Left + visibleCellRect.Width / 4;
            int y = visibleCellRect.Top + visibleCellRect.Height / 2;
            DataGridView.HitTestInfo hitTestInfo = dg.HitTest(x, y);

            if (hitTestInfo.ColumnIndex != cell.ColumnIndex || hitTestInfo.RowIndex != cell.RowIndex)
            {
                JournalWriter.WriteFatalError("Fail to compute DataGridView Cell Center.");
            }

            return new Point(x, y);
        }

        private void CellMouseDownLocal(DataGridViewCell cell, String button, String clicks)
        {
            DataGridView dg = Get<DataGridView>();
            // Enum.Parse expects a MouseButtons name such as Left, as written by Record, and
            // throws on an unknown name.
            MouseButtons mb = (MouseButtons)Enum.Parse(typeof(MouseButtons), button);
            int intClick = Int32.Parse(clicks);
            // Any count other than 1 is passed to ControlMouse as not a single click.
            bool bSingleClick = (intClick == 1); // 1 - single click, 2 - double click.
            // Scrolling comes first so that the cell has a non-empty display rectangle before its
            // point is computed and hit-tested.
            CellScrollIntoViewLocal(cell);
            Point clientPoint = ComputeCellCenterLocal(cell);
            ControlMouse.MouseDown(dg, mb, bSingleClick, clientPoint.X, clientPoint.Y);
        }

        private void CellMouseUpLocal(DataGridViewCell cell, String button)
        {
            DataGridView dg = Get<DataGridView>();
            MouseButtons mb = (MouseButtons)Enum.Parse(typeof(MouseButtons), button);
            CellScrollIntoViewLocal(cell);
            Point clientPoint = ComputeCellCenterLocal(cell);
            ControlMouse.MouseUp(dg, mb, clientPoint.X, clientPoint.Y);
        }

        private void CellScrollIntoViewLocal(DataGridViewCell cell)
        {
            DataGridView dg = Get<DataGridView>();
            // Header cells carry index -1, which is clamped to 0: the header of row 4 (column -1)
            // scrolls to column 0, row 4.
            int x = cell.ColumnIndex == -1 ? 0 : cell.ColumnIndex;
            int y = cell.RowIndex == -1 ? 0 : cell.RowIndex;
            // ScrollIntoView is called by name through ReflectionUtil with the column, the row and
            // false as its arguments.
            ReflectionUtil.Invoke<DataGridView>(dg, "ScrollIntoView", new object[] { x, y, false });
        }

        #endregion

        /// <summary>
        /// Replays a TopLeftHeaderCellMouseDown record.
        /// </summary>
        private void TopLeftHeaderCellMouseDown(String button, String clicks)
        {
            DataGridView dg = Get<DataGridView>();
            DataGridViewCell cell = dg.TopLeftHeaderCell;
            CellMouseDownLocal(cell, button, clicks);
        }

        private void RowHeaderCellMouseDown(String rowIndex, String button, String clicks)
        {
            DataGridView dg = Get<DataGridView>();
            // Convert.ToInt32 throws on text that is not a number, and the Rows indexer throws if
            // the row no longer exists.
            int intRowIndex = Convert.ToInt32(rowIndex);
            DataGridViewCell cell = dg.Rows[intRowIndex].HeaderCell;
            CellMouseDownLocal(cell, button, clicks);
        }

        /// <summary>
        /// The header cell is found by columnIndex, and columnText plays no part in the lookup.
        /// </summary>
        private void ColumnHeaderCellMouseDown(String columnText, String columnIndex, String button, String clicks)
        {
            DataGridView dg = Get<DataGridView>();
            int intColumnIndex = Convert.ToInt32(columnIndex);
            DataGridViewCell cell = dg.Columns[intColumnIndex].HeaderCell;
            CellMouseDownLocal(cell, button, clicks);
        }

        private void TopLeftHeaderCellMouseUp(String button)
        {
            DataGridView dg = Get<DataGridView>();
            DataGridViewCell cell = dg.TopLeftHeaderCell;
            CellMouseUpLocal(cell, button);
        }

        private void RowHeaderCellMouseUp(String rowIndex, String button)
        {
            DataGridView dg = Get<DataGridView>();
            int intRowIndex = Convert.ToInt32(rowIndex);
            DataGridViewCell cell = dg.Rows[intRowIndex].HeaderCell;
            CellMouseUpLocal(cell, button);
        }

        private void ColumnHeaderCellMouseUp(String columnText, String columnIndex, String button)
        {
            DataGridView dg = Get<DataGridView>();
            int intColumnIndex = Convert.ToInt32(columnIndex);
            DataGridViewCell cell = dg.Columns[intColumnIndex].HeaderCell;
            CellMouseUpLocal(cell, button);
        }

        /// <summary>
        /// Replays a press on a data cell located by the grid indexer, which takes the column first
        /// and the row second.
        /// </summary>
        private void CellMouseDown(String columnText, String columnIndex, String rowIndex, String button, String clicks)
        {
            DataGridView dg = Get<DataGridView>();
            int intRowIndex = Convert.ToInt32(rowIndex);
            int intColumnIndex = Convert.ToInt32(columnIndex);
            DataGridViewCell cell = dg[intColumnIndex, intRowIndex];
            CellMouseDownLocal(cell, button, clicks);
        }

        private void CellMouseUp(String columnText, String columnIndex, String rowIndex, String button)
        {
            DataGridView dg = Get<DataGridView>();
            int intRowIndex = Convert.ToInt32(rowIndex);
            int intColumnIndex = Convert.ToInt32(columnIndex);
            DataGridViewCell cell = dg[intColumnIndex, intRowIndex];
            CellMouseUpLocal(cell, button);
        }

        /// <summary>
        /// Replays a button-cell click as a full click at the cell's midpoint.
        /// </summary>
        private void ButtonCellMouseClick(String columnText, String columnIndex, String rowIndex, String button)
        {
            DataGridView dg = Get<DataGridView>();
            int intRowIndex = Convert.ToInt32(rowIndex);
            int intColumnIndex = Convert.ToInt32(columnIndex);
            DataGridViewCell cell = dg[intColumnIndex, intRowIndex];
            MouseButtons mb = (MouseButtons)Enum.Parse(typeof(MouseButtons), button);
            CellScrollIntoViewLocal(cell);
            Point clientPoint = ComputeCellCenterLocal(cell);
            ControlMouse.MouseClick(dg, mb, clientPoint.X, clientPoint.Y);
        }

        /// <summary>
        /// Replays a current-cell move as a left click at the quarter-width point from
        /// ComputeCellMouseBestLocal.
        /// </summary>
        private void SelectCell(String columnText, String columnIndex, String rowIndex)
        {
            DataGridView dg = Get<DataGridView>();
            int intRowIndex = Convert.ToInt32(rowIndex);
            int intColumnIndex = Convert.ToInt32(columnIndex);
            DataGridViewCell cell = dg[intColumnIndex, intRowIndex];
            CellScrollIntoViewLocal(cell);
            Point clientPoint = ComputeCellMouseBestLocal(cell);
            ControlMouse.MouseClick(dg, MouseButtons.Left, clientPoint.X, clientPoint.Y);
        }

        /// <summary>
        /// Makes the cell current, starts an edit with the text selected, writes the value through
        /// the editing control or the accessible object, then commits with EndEdit.
        /// </summary>
        private void ChangeCellValue(String columnText, String columnIndex, String rowIndex, String value)
        {
            DataGridView dg = Get<DataGridView>();
            int intRowIndex = Convert.ToInt32(rowIndex);
            int intColumnIndex = Convert.ToInt32(columnIndex);
            DataGridViewCell cell = dg[intColumnIndex, intRowIndex];
            
            // In an attempt to set cell or handle edit control
            dg.CurrentCell = cell;
            // Marks the cell as selected as well as current before the edit starts.
            cell.Selected = true;

            // Begin cell edit
            dg.BeginEdit(selectAll: true);
            
            // There are 3 cases when control can be set in cell
            // 1. DataGridView has specific cell type - e.g. ComboBox column
            if (dg.EditingControl is ComboBox cb)
            {
                // For a combo cell, setting Text puts the recorded string into the editor.
                cb.Text = value;
            }
            // 2. DataGridView has specific cell type - e.g. TextBox column
            else if (dg.EditingControl is TextBox tb)
            {
                // For a text cell, the recorded string replaces the editor's text.
                tb.Text = value;
            }
            // 3. DataGridView has custom cell type or text box at this moment is not in editing mode
            else
            {
                // Used when the editing control is neither a ComboBox nor a TextBox, including
                // when no editing control is present.
                AccessibleObject ao = cell.AccessibilityObject;
                ao.Value = value;
                // Flags the current cell as changed so that EndEdit treats the value written
                // through the accessible object as an edit to commit.
                dg.NotifyCurrentCellDirty(true);
            }

            // Commit changes
            dg.EndEdit();
            // Repaints the cell so the committed value is shown.
            dg.InvalidateCell(cell);
        }
    }
}
