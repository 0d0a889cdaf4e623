using AddInJournalEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace AddInJournalClient
{
    /// <summary>
    /// Records property grid edits, dialog-button clicks and toolbar clicks, and replays them by
    /// driving the grid's internal view through reflection on private members.
    /// </summary>
    class WinformJournalPropertyGrid : WinformJournalControl
    {
        /// <summary>
        /// Row part codes passed to the grid view's GetRectangle: 1 is the name portion, 2 the
        /// value portion, 3 the outline glyph.
        /// </summary>
        protected const int ROWLABEL = 1;
        protected const int ROWVALUE = 2;
        protected const int ROWOUTLINE = 3;

        #region Event Installation
        public override void AddEventHandlers()
        {
            try
            {
                // The event "DialogPopup" and "ButtonClick" in the EditorTypes were made internal in .Net Framework 4.0, so
                // we need to change to use a PropertyGrid's PropertyValueChanged event.
                // view source at http://referencesource.microsoft.com/#System/Windows/Forms/PropertyGrid.cs,13fdf9e80eb9b372
                AddEventHandler("PropertyValueChanged", "OnPropertyValueChanged");
                // The dialog and toolbar hooks are optional; when the grid view or toolbar cannot
                // be reached they are skipped and only value changes are recorded.
                Button dialogButton = this.GetDialogButton();
                if (dialogButton != null)
                {
                    WinformEventInstaller entryDialogEvent = new WinformEventInstaller(dialogButton);
                    entryDialogEvent.AddEventHandler("Click", this, "OnDialogPopup");
                }

                ToolStrip toolBar = GetToolBar();
                if (toolBar != null)
                {
                    WinformEventInstaller toolbarEvent = new WinformEventInstaller(toolBar);
                    toolbarEvent.AddEventHandler("ItemClicked", this, "OnToolBarClick");
                }
            }
            catch (Exception e)
            {
                // Any failure while hooking events is written to the journal as a comment, so
                // recording continues without these handlers.
                JournalWriter.WriteComment(e.ToString());
            }
        }

        // PropertyValueChanged would be fired in two cases: the reason is PropertyValueChanged,or PropertyChanged,
        // refer to the implementation of PropertyGridView.CommitValue().
        // Reason 1: when user selects new behavior for the property grid, or user changes the value of the property grid.
        // Reason 2: when the EditorType event "DialogPopup" is fired.
        // We only concern about the case indicated by reason 1, so only record the value change event that is triggered
        // from the control, we ignore the event triggered from API, so use function IsControlFocused().
        void OnPropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            try
            {
                // ChangedItem can be null, and edits made while the control is not focused are not
                // recorded.
                if (this.IsControlFocused(true) && e.ChangedItem != null)
                {
                    // The value is recorded as the entry's display text, so replay can type the
                    // same text back into the edit box.
                    string strValue = (string)ReflectionUtil.Invoke(e.ChangedItem, "GetPropertyTextValue", e.ChangedItem.Value);
                    string fullLabel = GetFullLabel(e.ChangedItem);
                    Record("ChangeValue", fullLabel, strValue);
                }
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        // In current implementation, when the property grid is doing dispose, it may still be focused, so we have
        // to keep track of the SelectedGridItem at this time, so that we can know which row and which column contains
        // the dialog button at this time. we use this.Get<PropertyGrid>().SelectedGridItem instead of
        // GetGridItemFromPoint(this.GetDialogButton().Bounds.Location) because the latter will return a gridItem under
        // the dialog button, which might not be the expected gridItem. we can't compute a point to get the excepted
        // GridItem because PropertyGridView.GetGridItemAtPoint() requires the point should in the region of the row.
        void OnDialogPopup(object sender, EventArgs e)
        {
            try
            {
                // The selected item is used because the grid can still be focused while it
                // disposes, and the item under the button may not be the one that owns it.
                string fullLabel = GetFullLabel(this.Get<PropertyGrid>().SelectedGridItem);
                Record("Dialog", fullLabel);
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        void OnToolBarClick(object sender, ToolStripItemClickedEventArgs e)
        {
            try
            {
                // Only ToolStripButton items are expected; any other item type throws here and
                // ends up as a journal comment.
                ToolStripButton clickedButton = (ToolStripButton)e.ClickedItem;
                string clickedButtonCaptioiton = clickedButton.Text;
                ToolStrip parent = clickedButton.GetCurrentParent();
                // The index is recorded with the caption so replay can find the button by
                // position.
                int index = parent.Items.IndexOf(clickedButton);
                Record("ToolBar", index, clickedButtonCaptioiton);
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }
        #endregion

        #region Property Grid Model
        /// <summary>
        /// Get the property grid toolbar
        /// </summary>
        /// <returns></returns>
        ToolStrip GetToolBar()
        {
            // Reads the grid's private "_toolStrip" field; this depends on the framework's
            // internal field name.
            return (ToolStrip)ReflectionUtil.GetProperty<PropertyGrid>(this.WinformControl, "_toolStrip");
        }

        /// <summary>
        /// Get the grid view of the current property grid.
        /// When the property grid is in dispose mode, it may invalidate the accessibility of the control,
        /// In this case, it might return null object, handle it properly by caller.
        /// </summary>
        /// <returns></returns>
        object GetGridView()
        {
            // May return null while the grid is being disposed, so every caller checks for null
            // before using the view.
            return ReflectionUtil.GetProperty<PropertyGrid>(this.WinformControl, "_gridView");
        }

        /// <summary>
        /// Get the drop down button of the current property grid.
        /// When the property grid is in dispose mode, it may invalidate the accessibility of the control,
        /// In this case, it might return null object, handle it properly by caller.
        /// </summary>
        /// <returns></returns>
        Button GetDropDownButton()
        {
            object gridView = GetGridView();
            if (gridView == null)
                return null;
            return (Button)ReflectionUtil.GetProperty(gridView, "DropDownButton");
        }

        /// <summary>
        /// Get the dialog button of the current property grid.
        /// When the property grid is in dispose mode, it may invalidate the accessibility of the control,
        /// In this case, it might return null object, handle it properly by caller.
        /// </summary>
        /// <returns></returns>
        Button GetDialogButton()
        {
            object gridView = GetGridView();
            if (gridView == null)
                return null;
            return (Button)ReflectionUtil.GetProperty(gridView, "DialogButton");
        }

        TextBox GetEdit()
        {
            object gridView = GetGridView();
            if (gridView == null)
                return null;
            return (TextBox)ReflectionUtil.GetProperty(gridView, "EditTextBox");
        }

        /// <summary>
        /// Generate a label of a GridItem that unique among an property grid's GridItems, we use '\' to make the division among hierarchy.
        /// For example, General\Behavior, General\Data, Symbol\Symbol Options, General\Symbol Library
        /// </summary>
        /// <param name="gridItem"></param>
        /// <returns></returns>
        string GetFullLabel(GridItem gridItem)
        {
            GridItem current = gridItem;
            // The item's own label always starts the path; the loop then prepends each ancestor's
            // label.
            string fullLabel = current.Label;
            current = (GridItem)ReflectionUtil.GetProperty(current, "ParentGridEntry");
            // The top ancestor, which has no parent of its own, is never added, so for example
            // "General\Behavior" rather than including the root entry.
            while (current != null && (GridItem)ReflectionUtil.GetProperty(current, "ParentGridEntry") != null)
            {
                fullLabel = current.Label + "\\" + fullLabel;
                current = (GridItem)ReflectionUtil.GetProperty(current, "ParentGridEntry");
            }
            return fullLabel;
        }

        /// <summary>
        /// Get all the visible GridEntries of the GridView, we assume that the extended PropertyGrids are consistent in this implementation
        /// A GridEntry is represented by a row and a column, so it can have a text-name, a text-value,an expanded button, a sub-GridItem, etc.
        /// </summary>
        /// <returns></returns>
        ArrayList GetAllGridEntries()
        {
            // Starts from the visible entries and adds every descendant, including collapsed ones,
            // so any full label can be matched.
            ICollection gridEntries = AccessibilityGetGridEntries();
            ArrayList allItems = new ArrayList(gridEntries);
            foreach (GridItem childEntry in gridEntries)
            {
                AddChildrenRecursive(childEntry, allItems);
            }
            return allItems;
        }

        /// <summary>
        /// Add all grid entries that are children of the root parent recursively into an arraylist
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="allItems"></param>
        void AddChildrenRecursive(GridItem parent, ArrayList allItems)
        {
            foreach (GridItem child in parent.GridItems)
            {
                // The visible list already holds expanded children, so the Contains check keeps
                // each entry only once.
                if (!allItems.Contains(child))
                {
                    allItems.Add(child);
                }
                // Recursion continues even for entries already present, because their own children
                // may still be missing.
                AddChildrenRecursive(child, allItems);
            }
        }

        /// <summary>
        /// Get the grid entries hierarchy from root to this node, including its ancestors, silblings and parents.
        /// </summary>
        /// <returns></returns>
        ICollection AccessibilityGetGridEntries()
        {
            object gridView = GetGridView();
            return (ICollection)ReflectionUtil.Invoke(gridView, "AccessibilityGetGridEntries");
        }

        /// <summary>
        /// Get the grid entries hierarchy from root to this node, including its ancestors, silblings and parents.
        /// </summary>
        /// <returns></returns>
        ICollection GetGridEntryHierarchy(object gridEntry)
        {
            return (ICollection)ReflectionUtil.Invoke(this.GetGridView(), "GetGridEntryHierarchy", gridEntry);
        }

        /// <summary>
        /// Find a gridEntry of the property grid by its fullLabel, return null if not found
        /// </summary>
        /// <returns></returns>
        object FindGridEntry(string afulllable)
        {
            object result = null;
            ArrayList allGridEntries = GetAllGridEntries();
            if (allGridEntries != null && allGridEntries.Count > 0)
            {
                for (int i = 0; i < allGridEntries.Count; i++)
                {
                    string fullLabel = GetFullLabel((GridItem)allGridEntries[i]);
                    // Full labels match case-insensitively with the invariant culture; the first
                    // match wins.
                    if (String.Compare(afulllable, fullLabel, true, CultureInfo.InvariantCulture) == 0)
                    {
                        result = allGridEntries[i];
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Get the BBox of a certain grid item by its fullLabel; return empty rectangle if couldn't match
        /// SampleJournalPropertyGrid have a method with same name whose arguments list is (GridItem gridItem,int booleanValue),
        /// the only difference is the 2nd parameter, so we need to distinguish them here.
        /// </summary>
        /// <param name="rowValue"> "PropertyGridView.GridViewItemPart" has decided the meaning of this value, Value = 2 means Value portion, Value = 3: outline, Value = 1: name portion;
        /// refer to the implementation of PropertyGridView.GetRectangle() in .Net Framework</param>
        /// <returns></returns>
        Rectangle GetPropertyBBox(string afulllable, int rowValue)
        {
            ArrayList allGridEntries = GetAllGridEntries();
            if (allGridEntries != null && allGridEntries.Count > 0)
            {
                for (int i = 0; i < allGridEntries.Count; i++)
                {
                    string fullLabel = GetFullLabel((GridItem)allGridEntries[i]);
                    if (String.Compare(afulllable, fullLabel, true, CultureInfo.InvariantCulture) == 0)
                    {
                        // Row lookup needs the grid view, so the entry has to be visible, which
                        // ActiveValueCell ensures by expanding its ancestors first.
                        int row = (int)ReflectionUtil.Invoke(this.GetGridView(), "GetRowFromGridEntry", allGridEntries[i]);
                        if (rowValue == 3)
                        {
                            Rectangle labelBBox = (Rectangle)ReflectionUtil.Invoke(this.GetGridView(), "GetRectangle", row, 1);
                            Rectangle outlineRect = (Rectangle)ReflectionUtil.GetProperty(allGridEntries[i], "OutlineRect");
                            // OutlineRect is relative to the label cell, so it is offset by the
                            // label rectangle's corner. For example, label at (10,40) and outline
                            // at (2,3) sized 9x9 gives (12,43,9,9).
                            return new Rectangle(labelBBox.Left + outlineRect.Left, labelBBox.Top + outlineRect.Top, outlineRect.Width, outlineRect.Height);
                        }
                        else
                        {
                            return (Rectangle)ReflectionUtil.Invoke(this.GetGridView(), "GetRectangle", new object[] { row, rowValue });
                        }
                    }
                }
            }
            // An empty rectangle means no entry matched the label.
            return Rectangle.Empty;
        }

        /// <summary>
        /// Active the given fulllabel cell
        /// </summary>
        /// <param name="fulllabel"></param>
        void ActiveValueCell(string fulllabel)
        {
            // Throws when the label is not found, because the hierarchy lookup and Select run on a
            // null entry.
            GridItem gridEntry = (GridItem)this.FindGridEntry(fulllabel);
            ICollection hierarchy = this.GetGridEntryHierarchy(gridEntry);
            // Every collapsed ancestor is expanded so the entry gets a visible row and a real
            // rectangle.
            foreach (GridItem item in hierarchy)
            {
                if (item.Expandable && !item.Expanded)
                {
                    item.Expanded = true;
                }
            }
            gridEntry.Select();
            Rectangle valueBBox = GetPropertyBBox(fulllabel, 2);
            // Clicks the centre of the value cell. For example, bounds (100,20,80,16) give the
            // point (140,28).
            int x = valueBBox.Left + valueBBox.Width / 2;
            int y = valueBBox.Top + valueBBox.Height / 2;
            MouseEventArgs mousePressed = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
            // A synthesized mouse-down on the grid view opens the cell's editor, the same way a
            // user click would.
            ReflectionUtil.Invoke(this.GetGridView(), "OnMouseDown", new object[] { mousePressed });
        }

        /// <summary>
        /// Select a GridItem
        /// </summary>
        /// <param name="fulllabel"> PropertyGrid can have the same text showing on "Label" in different category. So we can't use
        /// the label text to locate a GridItem, but here we think that the text contained in a category and its sub-categories should
        /// be unique, thus we use the "fulllabel", which is constructed from ancestors and descendants. </param>
        void Select(string fulllabel)
        {
            ActiveValueCell(fulllabel);
        }

        /// <summary>
        /// Click the dialog button of a cell.
        /// </summary>
        /// <param name="fulllabel"></param>
        void Dialog(string fulllabel)
        {
            ActiveValueCell(fulllabel);
            // The dialog button is clicked only when the selected cell shows it and it is enabled;
            // otherwise the step silently does nothing.
            if (this.GetDialogButton().Visible && this.GetDialogButton().Enabled)
                this.GetDialogButton().PerformClick();
        }

        /// <summary>
        /// Click a toolbar button of the property grid.
        /// </summary>
        /// <param name="index"> The index is used to identify the toolbar button's index number in the toolstrip. </param>
      /// <param name="item"> The item is used to identify the toolbar button's caption, which is used for double-check purpose.</param>
        void ToolBar(string index, string item)
        {
            ToolStrip toolbar = GetToolBar();
            int indexValue = int.Parse(index);
            // Only the recorded index is used; the caption in item is not checked against the
            // button found.
            ToolStripItem currentClicking = toolbar.Items[indexValue];
            currentClicking.PerformClick();
        }

        /// <summary>
        /// Put text value in a cell
        /// </summary>
        /// <param name="fulllabel"></param>
        /// <param name="text"></param>
        void Text(string fulllabel, string text)
        {
            ActiveValueCell(fulllabel);
            TextBox editor = this.GetEdit();
            editor.Text = text;
            // The edit text is committed through the grid view's internal commit, which raises
            // PropertyValueChanged as a user edit would.
            editor.SelectAll();
            ReflectionUtil.Invoke(this.GetGridView(), "CommitEditTextBox");
        }

        /// <summary>
        /// Change the value of a grid item and commit it
        /// </summary>
        /// <param name="fulllabel"></param>
        /// <param name="newValue"></param>
        void ChangeValue(string fulllabel, string newValue)
        {
            ActiveValueCell(fulllabel);
            TextBox editor = this.GetEdit();
            editor.Text = newValue;
            editor.SelectAll();
            ReflectionUtil.Invoke(this.GetGridView(), "CommitEditTextBox");
        }

        #endregion
    }
}
