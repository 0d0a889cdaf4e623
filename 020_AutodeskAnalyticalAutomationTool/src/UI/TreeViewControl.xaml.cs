/*
 * Keeps the TreeViewModel's SelectedItems list in step with the IsSelected state of the tree's
 * items, which lets the tree hold several selected items at once. View follows the control's
 * DataContext, and the selected and unselected handlers add items to the list or clear it.
 */
using Autodesk.AnalyticalAutomationTools.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Ink;

namespace Autodesk.AnalyticalAutomationTools.UI
{
    /// <summary>
    /// Interaction logic for TreeViewControl.xaml
    /// </summary>
    public partial class TreeViewControl : UserControl
    {
        public TreeViewModel View { get; private set; }

        public TreeViewControl()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
            SetDataContext();
        }

        private void SetDataContext()
        {
            // Null when the DataContext is not a TreeViewModel.
            View = DataContext as TreeViewModel;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SetDataContext();
        }

        private void OnTreeViewItemSelected(object sender, RoutedEventArgs e)
        {
            if (sender is TreeViewItem treeViewItem)
            {
                // The Contains check keeps an item from being listed twice when the event fires
                // again.
                if (treeViewItem.DataContext is BaseItem item && item.IsSelected && !View.SelectedItems.Contains(item))
                {
                    View.SelectedItems.Add(item);
                }
            }
        }
        private void OnTreeViewItemUnSelected(object sender, RoutedEventArgs e)
        {
            if (sender is TreeViewItem treeViewItem)
            {
                if (treeViewItem.DataContext is BaseItem item)
                {
                    // With Ctrl held, an item being deselected by a new click is selected again if
                    // it is already listed, so the selection grows instead of moving.
                    if (IsControlKeyDown)
                    {
                        if (View.SelectedItems.Contains(item))
                        {
                            item.IsSelected = true;
                        }
                    }
                    else
                    {
                        // A copy is taken because the list is cleared before the old items are
                        // deselected.
                        var previousSelection = new List<BaseItem>(View.SelectedItems);
                        View.SelectedItems.Clear();
                        if (previousSelection.Count > 0)
                        {
                            foreach (var preSelected in previousSelection)
                            {
                                preSelected.IsSelected = false;
                            }
                        }
                    }
                }
            }
        }

        private static bool IsControlKeyDown
        {
            get
            {
                // Bitmask test, so it is also true when other modifiers are held with Ctrl.
                return (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            }
        }

        private static bool IsShiftKeyDown
        {
            get
            {
                return (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
            }
        }
    }
}
