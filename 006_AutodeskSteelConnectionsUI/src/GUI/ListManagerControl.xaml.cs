/*
 * Keeps a WPF list box of editable names in step with an IListManagerDataContext taken from
 * DataContext, where each row is a ListBoxItem holding a DockPanel with an error border and a
 * read-only TextBox. The Add, Rename, Duplicate and Delete buttons ask the data context to change
 * its list first and then change the rows, and Add goes straight on into renaming. Renaming makes
 * the TextBox writable and hooks focus, mouse and key handlers that lead to EndEditItem, which
 * commits the new name through RenameItem or restores the old name kept in the TextBox Tag.
 * Loading rebuilds all rows from the data context's Items. The FlaggedItemsChanged event shows or
 * collapses each row's error border by matching the row's text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Autodesk.SteelConnectionsUI.GUI
{
    /// <summary>
    /// Interaction logic for ListManagerControl.xaml
    /// </summary>
    public partial class ListManagerControl : UserControl
    {
        /// <summary>
        /// Counter appended to each new TextBox's automation id. It is never reset, not even when
        /// Loaded rebuilds the rows, so ids keep growing across rebuilds and deletions.
        /// </summary>
        int ItemAutomationID;

        public ListManagerControl()
        {
            InitializeComponent();
            AGroupBox.Header = Properties.Resources.RvtExtString_RangesListTitle;
            ItemsList.SelectionChanged += ItemsList_SelectionChanged;
            ItemAutomationID = 0;
        }

        /// <summary>
        /// Builds a row for itemName and appends it to the list box only. Callers either have
        /// already added the name to the data context (Add and Duplicate) or are copying it from
        /// there (Loaded).
        /// </summary>
        private ListBoxItem AddItem(string itemName)
        {
            var dp = CreateNewItem(itemName);

            var lbi = new ListBoxItem() { HorizontalAlignment = HorizontalAlignment.Stretch };
            lbi.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            lbi.Content = dp;

            TextBox textbox = getTextBoxOfItem(lbi);

            // The post-increment gives the first row ListManager_TextBox_0, then _1, and so on in
            // creation order.
            AutomationProperties.SetAutomationId(textbox, "ListManager_TextBox_" + ItemAutomationID++);

            ItemsList.Items.Add(lbi);

            return lbi;
        }

        /// <summary>
        /// Switches a row's TextBox into edit mode. The current text is saved in Tag so EndEditItem
        /// can restore it if the rename is refused. The handlers hooked here are how an edit ends.
        /// EndEditItem always removes them, so every StartEditItem needs a matching EndEditItem.
        /// </summary>
        private void StartEditItem(TextBox textBox)
        {
            textBox.Focusable = true;
            textBox.Tag = textBox.Text;

            textBox.IsReadOnly = false;

            textBox.Background = SystemColors.WindowBrush;

            // Ensure the CaretPosition is at the end
            textBox.CaretIndex = textBox.Text.Length;

            textBox.Focus();
            // While the mouse is captured, presses outside the row still tunnel through this row's
            // DockPanel. DockPanel_PreviewMouseDown uses this to notice clicks that miss the row.
            textBox.CaptureMouse();

            // Relies on the TextBox sitting directly in the DockPanel that CreateNewItem builds.
            DockPanel dp = textBox.Parent as DockPanel;
            dp.PreviewMouseDown += DockPanel_PreviewMouseDown;
            dp.PreviewMouseUp += DockPanel_PreviewMouseUp;
            dp.PreviewKeyDown += DockPanel_PreviewKeyDown;

            textBox.LostKeyboardFocus += TextBox_LostKeyboardFocus;
            textBox.LostFocus += TextBox_LostFocus;
        }

        /// <summary>
        /// Leaves edit mode and commits the rename. This can run more than once for one edit (from
        /// focus loss and from selection change), so the handlers are removed every time. The
        /// commit itself is guarded by IsReadOnly, so only the first call after StartEditItem sees
        /// a writable box and renames.
        /// </summary>
        private void EndEditItem(TextBox textBox)
        {
            DockPanel dp = textBox.Parent as DockPanel;

            textBox.LostKeyboardFocus -= TextBox_LostKeyboardFocus;
            textBox.LostFocus -= TextBox_LostFocus;

            dp.PreviewKeyDown -= DockPanel_PreviewKeyDown;
            dp.PreviewMouseDown -= DockPanel_PreviewMouseDown;
            dp.PreviewMouseUp -= DockPanel_PreviewMouseUp;

            if (textBox.IsReadOnly == false)
            {
                textBox.Background = new SolidColorBrush(Colors.Transparent);

                textBox.IsReadOnly = true;

                textBox.ReleaseMouseCapture();

                var dataMgr = GetDataMgr();

                var origName = textBox.Tag as string;
                var newName = textBox.Text;

                // If the data context refuses the rename, the box shows the saved name again. For
                // example, a refused rename of "A" to "B" leaves "A" displayed.
                if (dataMgr.RenameItem(origName, newName) == true)
                {
                    // The data context tracks selection by name, so it is moved to the new name.
                    dataMgr.SelectedItem = newName;
                }
                else
                {
                    textBox.Text = origName;
                }

                textBox.Tag = null;
            }
        }

        /// <summary>
        /// Returns startOfString if no item has that name, otherwise the first free "name (n)"
        /// counting from 1. With "Range" and "Range (1)" taken, it tries "Range (1)" and returns
        /// "Range (2)". Duplicating "Range (1)" gives "Range (1) (1)", because the suffix is
        /// appended to the whole name.
        /// </summary>
        private string GenerateUniqueString(string startOfString)
        {
            var dataMgr = GetDataMgr();

            var listItems = dataMgr.Items;

            if (listItems.Contains(startOfString) == false)
            {
                return startOfString;
            }
            else
            {
                string itemName = startOfString;
                int count = 1;

                do
                {
                    itemName = string.Format("{0} ({1})", startOfString, count++);
                }
                while (listItems.Contains(itemName));

                return itemName;
            }
        }

        /// <summary>
        /// Handlers that go through here throw when DataContext is missing or has the wrong type.
        /// Loaded, Delete and DataContextChanged check for themselves and return quietly instead.
        /// </summary>
        internal IListManagerDataContext GetDataMgr()
        {
            if (DataContext is not IListManagerDataContext dataMgr)
            {
                throw new Exception("DataContext is not set or is not an IListManagerDataContext");
            }
            return dataMgr;
        }

        private void DockPanel_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DockPanel dockPanel = sender as DockPanel;
            // A null hit test means the press landed outside the row. Focus then moves to the
            // ListBoxItem, and the TextBox's focus-loss handlers end the edit.
            if (dockPanel?.InputHitTest(e.GetPosition(dockPanel)) == null)
            {
                UIElement uie = dockPanel.Parent as UIElement;
                uie.Focus();
            }
        }

        private void DockPanel_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DockPanel dockPanel = sender as DockPanel;
            if (dockPanel?.InputHitTest(e.GetPosition(dockPanel)) != null)
            {
                // Handled = true prevents the item from being marked as selected
                // This mouse up event isn't well received if textbox is in edit mode
                e.Handled = true;
            }
        }

        /// <summary>
        /// Hooked for every row in CreateNewItem, so clicking or tabbing into a row's TextBox also
        /// selects that row.
        /// </summary>
        private void DockPanel_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            DockPanel dp = sender as DockPanel;
            ItemsList.SelectedItem = dp?.Parent;
        }

        private void DockPanel_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            DockPanel dp = sender as DockPanel;
            // Enter and Escape both end the edit by moving focus to the ListBoxItem. Escape does
            // not cancel, so the typed name is still committed.
            if (e.Key == System.Windows.Input.Key.Enter || e.Key == System.Windows.Input.Key.Escape)
            {
                e.Handled = true;

                UIElement uie = dp.Parent as UIElement;
                uie.Focus();
            }
        }

        /// <summary>
        /// Both focus-loss events lead here. The first to run unhooks both handlers and commits.
        /// </summary>
        private void TextBox_LostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            EndEditItem(textBox);
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            EndEditItem(textBox);
        }

        /// <summary>
        /// Any edit on the row being left is committed before the new selection is reported, so the
        /// rename lands on the old row's name. An empty selection, as after deleting the last row,
        /// sets the data context's selection to null.
        /// </summary>
        private void ItemsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {            
            if (e.RemovedItems.Count > 0)
            {
                // Only the first removed item is handled.
                var removedLbi = e.RemovedItems.Cast<ListBoxItem>().First();

                var childTextBox = getTextBoxOfItem(removedLbi);

                EndEditItem(childTextBox);
            }

            var dataMgr = GetDataMgr();
            if (e.AddedItems.Count > 0)
            {
                var addedLbi = e.AddedItems.Cast<ListBoxItem>().First();

                var childTextBox = getTextBoxOfItem(addedLbi);

                dataMgr.SelectedItem = childTextBox.Text;
            }
            else
            {
                dataMgr.SelectedItem = null;
            }
        }

        /// <summary>
        /// A row appears only if the data context accepts the new name. The row is then selected
        /// and put straight into rename mode by raising the Rename button's Click.
        /// </summary>
        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            string itemName = GenerateUniqueString(Properties.Resources.RvtExtString_RangesListNewItem);

            var dataMgr = GetDataMgr();

            if (dataMgr.AddItem(itemName) == true)
            {
                ListBoxItem lbi = AddItem(itemName);

                ItemsList.Focus();
                // UpdateLayout creates the new row's container and visuals, so selecting,
                // scrolling and focusing it for editing can work.
                ItemsList.UpdateLayout();
                ItemsList.SelectedItem = lbi;
                ItemsList.ScrollIntoView(lbi);

                RenameButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }

            EnableButtons();
        }

        private void RenameButton_Click(object sender, RoutedEventArgs e)
        {
            int index = ItemsList.SelectedIndex;
            if (index == -1)
            {
                return;
            }      
            
            ListBoxItem lbi = ItemsList.SelectedItem as ListBoxItem;
            var childTextBox = getTextBoxOfItem(lbi);
            StartEditItem(childTextBox);
        }  

        /// <summary>
        /// Copies the selected entry under a unique name. The copy is appended at the end, and the
        /// selection stays on the original.
        /// </summary>
        private void DuplicateButton_Click(object sender, RoutedEventArgs e)
        {
            int index = ItemsList.SelectedIndex;
            if (index == -1)
            {
                return;
            }

            ListBoxItem lbi = ItemsList.SelectedItem as ListBoxItem;
            var childTextBox = getTextBoxOfItem(lbi);
            var currentName = childTextBox.Text.ToString();

            var newName = GenerateUniqueString(currentName);

            var dataMgr = GetDataMgr();

            if (dataMgr.DuplicateItem(currentName, newName) == true)
            {
                AddItem(newName);
                                
                ItemsList.UpdateLayout();
            }
        }

        /// <summary>
        /// Removes the selected row and then selects the row that moved into its place, or the new
        /// last row. Deleting index 4 of 5 rows leaves 4 and selects index 3. Deleting the only row
        /// selects nothing.
        /// </summary>
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            int index = ItemsList.SelectedIndex;
            if (index == -1)
            {
                return;
            }

            if (this.DataContext is not IListManagerDataContext dataMgr)
            {
                return;
            }

            ListBoxItem lbi = ItemsList.SelectedItem as ListBoxItem;
            var childTextBox = getTextBoxOfItem(lbi);

            bool ret = dataMgr.RemoveItem(childTextBox.Text);
            // Removing the selected row fires SelectionChanged, which ends any edit on that row
            // and sets the data context's selection to null until a row is selected below.
            ItemsList.Items.Remove(ItemsList.SelectedItem);

            ItemsList.UpdateLayout();

            if (index >= ItemsList.Items.Count)
            {
                index = ItemsList.Items.Count - 1;
            }
            if (index >= 0 && index < ItemsList.Items.Count)
            {                
                ItemsList.SelectedItem = ItemsList.Items[index];
            }

            EnableButtons();
        }

        /// <summary>
        /// Refills the list from the data manager and selects the first entry; with no items the
        /// selection is null and the buttons are disabled.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        { 
            if (this.DataContext is not IListManagerDataContext dataMgr)
            {
                return;
            }

            // Unsubscribing first keeps the handler attached only once when Loaded runs again, for
            // example after the control is re-added to the visual tree.
            dataMgr.FlaggedItemsChanged -= HandleErrorsChangedEvent;
            dataMgr.FlaggedItemsChanged += HandleErrorsChangedEvent;

            // Rows are rebuilt from scratch in the order of the data context's Items.
            ItemsList.Items.Clear();

            ListBoxItem firstItem = null;

            foreach (var item in dataMgr.Items)
            {
                var newlbi = AddItem(item);
                if (firstItem == null)
                {
                    firstItem = newlbi;
                }
            }

            ItemsList.SelectedItem = firstItem;
            ItemsList.UpdateLayout();

            EnableButtons();
        }

        private void EnableButtons()
        {
            // Rename, Duplicate and Delete are enabled only while there are rows. Add is never
            // disabled here.
            DeleteButton.IsEnabled = RenameButton.IsEnabled = DuplicateButton.IsEnabled = ItemsList.Items.Count > 0;
        }

        /// <summary>
        /// Shows the border on every row whose text equals a flagged name, then collapses the
        /// visible borders of rows that are no longer flagged. A flagged name that matches no row
        /// adds null, which ShowError ignores because getBorderOfItem returns null for it.
        /// </summary>
        public void HandleErrorsChangedEvent(object sender, IEnumerable<string> flaggedItems)
        {
            var itemsToDisplay = new List<ListBoxItem>();

            foreach (var flaggedItem in flaggedItems)
            {
                itemsToDisplay.Add(ItemsList.Items.Cast<ListBoxItem>().FirstOrDefault(lbi => getTextBoxOfItem(lbi)?.Text == flaggedItem));
            }

            foreach (var item in itemsToDisplay)
            {
                ShowError(item);
            }

            // The query is lazy and is evaluated in the loop below, after the flagged borders have
            // been shown, so those rows are filtered out by the second Where.
            var itemsToHide = ItemsList.Items.Cast<ListBoxItem>()
                            .Where(lbi => { var border = getBorderOfItem(lbi); return border == null ? false : border.Visibility == Visibility.Visible; })
                            .Where(lbi => !flaggedItems.Contains(getTextBoxOfItem(lbi)?.Text));

            foreach (var item in itemsToHide)
            {
                HideError(item);
            }
        }

        public void ShowError(ListBoxItem item)
        {
            var errorBorder = getBorderOfItem(item);
            if (errorBorder != null)
            {
                errorBorder.Visibility = Visibility.Visible;
            }
        }

        public void HideError(ListBoxItem item)
        {
            var errorBorder = getBorderOfItem(item);
            if (errorBorder != null)
            {
                errorBorder.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Builds a row's content as a DockPanel with the error Border docked right as child 0 and
        /// the TextBox filling the rest as child 1. getTextBoxOfItem and getBorderOfItem depend on
        /// this layout.
        /// </summary>
        private DockPanel CreateNewItem(string itemName)
        {
            var textbox = new TextBox();

            textbox.Text = itemName;
            textbox.IsReadOnly = true;
            textbox.Background = new SolidColorBrush(Colors.Transparent);
            textbox.BorderThickness = new Thickness(0.0);
            textbox.HorizontalAlignment = HorizontalAlignment.Stretch;

            // Show the text trimmed with an ellipsis while the textbox is not focused
            Style textStyle = new Style
            {
                TargetType = typeof(TextBox)
            };
            DataTrigger dataTrigger = new DataTrigger
            {
                Binding = new System.Windows.Data.Binding("IsKeyboardFocused") { RelativeSource = System.Windows.Data.RelativeSource.Self },
                Value = false
            };

            Setter setter = new Setter
            {
                Property = Control.TemplateProperty
            };

            var factory = new FrameworkElementFactory(typeof(TextBlock));
            factory.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("Text") { RelativeSource = System.Windows.Data.RelativeSource.TemplatedParent });
            factory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            // The trigger replaces the whole control template with a TextBlock. Its
            // TemplatedParent binding keeps it showing the live Text, including renamed or
            // restored names.
            setter.Value = new ControlTemplate { TargetType = typeof(TextBox), VisualTree = factory };
            dataTrigger.Setters.Add(setter);
            textStyle.Triggers.Add(dataTrigger);

            textbox.Style = textStyle;

            DockPanel dockPanel = new DockPanel()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                LastChildFill = true
            };

            dockPanel.GotKeyboardFocus += DockPanel_GotKeyboardFocus;

            // Add error box to the panel for listmanager controls that need error flagging
            var errorBorder = new Border
            {
                Background = SystemColors.ControlBrush,
                Width = 14,
                VerticalAlignment = VerticalAlignment.Stretch,
                ToolTip = GetDataMgr()?.FlaggedItemMessage,
                Visibility = Visibility.Collapsed
            };
            // Added before the TextBox, so LastChildFill gives the TextBox the remaining width.
            DockPanel.SetDock(errorBorder, Dock.Right);
            // Loaded through a relative pack URI from the assembly's resources and sized to the
            // 14-wide border.
            errorBorder.Child = new Image { Width = 14, Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Autodesk.SteelConnectionsUI;component/Resources/Error_24.png", System.UriKind.Relative)), Stretch = Stretch.Uniform };

            dockPanel.Children.Add(errorBorder);
            dockPanel.Children.Add(textbox);

            return dockPanel;
        }

        /// <summary>
        /// Accepts the TextBox at child 0 or child 1. Returns null for a null item or for content
        /// other than a DockPanel; most callers use the result directly and expect a row built by
        /// CreateNewItem.
        /// </summary>
        private TextBox getTextBoxOfItem(ListBoxItem item)
        {
            if (item != null && item.Content is DockPanel dockpanel)
            {
                if (dockpanel.Children.Count > 0)
                {
                    if (dockpanel.Children[0] is TextBox)
                    {
                        return dockpanel.Children[0] as TextBox;
                    }
                    else if (dockpanel.Children.Count > 1 && dockpanel.Children[1] is TextBox)
                    {
                        return dockpanel.Children[1] as TextBox;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Checks child 1 first, then child 0, so the border is found in either order.
        /// </summary>
        private Border getBorderOfItem(ListBoxItem item)
        {
            if (item != null && item.Content is DockPanel dockpanel)
            {
                if (dockpanel.Children.Count > 0)
                {
                    if (dockpanel.Children.Count > 1 && dockpanel.Children[1] is Border)
                    {
                        return dockpanel.Children[1] as Border;
                    }
                    else if (dockpanel.Children[0] is Border)
                    {
                        return dockpanel.Children[0] as Border;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Hooks flagging when the data context is set after the control has loaded. Before
        /// loading, UserControl_Loaded hooks it instead.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext is not IListManagerDataContext dataMgr)
            {
                return;
            }

            if (IsLoaded && dataMgr != null)
            {
                dataMgr.FlaggedItemsChanged += HandleErrorsChangedEvent;
            }
        }
    }
}
