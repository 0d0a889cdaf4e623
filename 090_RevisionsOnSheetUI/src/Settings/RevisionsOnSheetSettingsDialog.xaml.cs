using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using RevisionsOnSheetUI.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace RevisionsOnSheetUI.Settings
{
    public partial class RevisionsOnSheetSettingsDialog : SettingsDialog
    {
        private RevisionsOnSheetSettingsBinding m_settings;
        private CancellationTokenSource cancellationTokenSource;

        /// <summary>
        /// Create a new setting dialog based on the data provided
        /// </summary>
        /// <param name="doc">Current Revit Document</param>
        /// <param name="sheets">List of Sheets to get revision information from</param>
        public RevisionsOnSheetSettingsDialog(Document doc, List<ViewSheet> sheets)
            : base(doc)
        {
            InitializeComponent();

            UIApplication uiApp = new UIApplication(doc.Application);
            System.IntPtr hwnd = uiApp.MainWindowHandle;
            // Parents the dialog to the Revit main window so it stays on top of it.
            SetParent(hwnd);

            // The binding object is both the data context and the target of SaveChanges on OK.
            m_settings = new RevisionsOnSheetSettingsBinding(doc, sheets);
            this.DataContext = m_settings;
        }


        #region Error Handling

        private void DisplayError(string errorMsg, string msgDetails)
        {
            TaskDialog taskDialog = new TaskDialog(RevisionsOnSheetUI.Properties.Resources.StringRevit);
            taskDialog.MainInstruction = errorMsg;
            taskDialog.TitleAutoPrefix = false;

            if (!string.IsNullOrEmpty(msgDetails))
            {
                taskDialog.MainContent = msgDetails;
            }

            taskDialog.Show();
        }

        #endregion

        #region WPF Events

        /// <summary>
        /// Always succeeds, so OK always goes on to save.
        /// </summary>
        private bool DoDataExchange()
        {
            return true;
        }

        private void OK_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (!DoDataExchange())
                {
                    return;
                }

                // Commit any changes to data bound members
                m_settings.SaveChanges();

                Close();
            }
            catch (Autodesk.Revit.Exceptions.ApplicationException axException)
            {
                DisplayError(axException.Message, null);
            }
        }

        private void Cancel_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        ///  This will catch keydown on the ListView.  The ListView contains ListViewItems that
        ///  have a checkbox in them.  If the spacebar is pressed manually toggle the checkbox.
        /// </summary>
        /// <param name="sender": The ListView></param>
        /// <param name="e"></param>
        private void ListViewItem_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Space)
            {
                return;
            }

            CheckBox listItem = FindListViewItemCheckbox(sender as ListViewItem);
            if (listItem == null)
            {
                return;
            }

            // Disabled checkboxes belong to revisions fixed by clouds, so the keyboard must not
            // change them either.
            if (!listItem.IsEnabled)
            {
                return;
            }

            // A null (indeterminate) state toggles to checked; otherwise the value flips. Focus
            // moves first so the checkbox, not the row, owns the change.
            bool newChecked = listItem.IsChecked.HasValue ? !listItem.IsChecked.Value : true;

            listItem.Focus();
            listItem.IsChecked = newChecked;
            // Marking the key handled stops the ListView from also treating Space as a selection
            // toggle.
            e.Handled = true;
        }

        /// <summary>
        /// Finds the checkbox in the ListViewItem
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private CheckBox FindListViewItemCheckbox(ListViewItem item)
        {
            if (item == null)
            {
                return null;
            }

            return FindControl<CheckBox>(item, "CheckControl");
        }

        /// <summary>
        /// Finds the control in the DependencyObject, object must match the name given
        /// </summary>
        /// <typeparam name="T">The type to return</typeparam>
        /// <param name="root">The parent object</param>
        /// <param name="name">The matching string.</param>
        /// <returns></returns>
        private T FindControl<T>(DependencyObject root, string name) where T : Control
        {
            if (root == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            // The root itself is tested before its children, so a matching root is returned
            // without searching below it; the search is depth first and returns the first match.
            int childrenCount = VisualTreeHelper.GetChildrenCount(root);

            if (root is T t)
            {
                if (name.Equals(t.Name))
                {
                    return t;
                }
            }

            for (int i = 0; i < childrenCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(root, i);

                T c = FindControl<T>(child, name);
                if (c != null)
                {
                    return c;
                }
            }

            return null;
        }

        /// <summary>
        /// Update all items in the selected items
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckControl_CheckChanged(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            if (cb == null)
            {
                return;
            }

            // this first test is to verify the checkbox was clicked and not the row
            if (RevisionList.SelectedItems.Contains(cb.DataContext))
            {
                bool? val = cb.IsChecked;
                // Rows that cannot be changed manually are skipped, so a tick spreads only to
                // editable selected rows.
                foreach (RevisionWrapper row in RevisionList.SelectedItems)
                {
                    if (row.CanManuallyAddRevision)
                    {
                        if (val == null)
                        {
                            // An unchecked or indeterminate tick clears the revision, except on
                            // rows whose clouds force the indeterminate state; those keep null
                            // instead of false.
                            row.IsRevisionOnSheet = row.CloudsForceIndeterminate ? null : false;
                        }
                        else if (!(bool)val)
                        {
                            row.IsRevisionOnSheet = row.CloudsForceIndeterminate ? null : false;
                        }
                        else
                        {
                            // Only a definite true reaches this branch, so the unbox cannot fail.
                            row.IsRevisionOnSheet = (bool)val;
                        }
                    }
                }
            }
            else
            {
                // A tick on a row outside the selection leaves only that row's own binding changed
                // and drops the selection, so the change is not spread to other rows.
                RevisionList.SelectedItems.Clear();
            }
        }

        /// <summary>
        /// Turn on the visibility of the help row after the tool tip had been displayed for 2
        /// seconds.  This is an approximate time provided by designers.
        /// </summary>
        /// <param name="sender">ToolTip</param>
        /// <param name="e"></param>
        async private void Opened_Tooltip(object sender, RoutedEventArgs e)
        {
            ToolTip toolTip = sender as ToolTip;
            if (toolTip == null)
            {
                return;
            }

            StackPanel ttc = toolTip.Content as StackPanel;
            if (ttc == null)
            {
                return;
            }

            try
            {
                // Each opening replaces the source, so Closed_Tooltip cancels only the most recent
                // delay.
                cancellationTokenSource = new CancellationTokenSource();
                await Task.Delay(2000, cancellationTokenSource.Token);
                // Index 2 is the third StackPanel child, the italic help line in the tooltip
                // template; reordering that template breaks this index.
                ttc.Children[2].Visibility = Visibility.Visible;
                toolTip.Content = ttc;
            }
            catch (TaskCanceledException)
            {
                // Cancellation is expected whenever the tooltip closes within the 2000 ms delay.
                Debug.WriteLine(RevisionsOnSheetConstants.TOOLTIP_CANCELED);
            }
        }

        /// <summary>
        /// set the help control visibility to collapsed when the tooltip is closed.
        /// </summary>
        /// <param name="sender">ToolTip</param>
        /// <param name="e"></param>
        private void Closed_Tooltip(object sender, RoutedEventArgs e)
        {
            if (cancellationTokenSource == null)
            {
                return;
            }

            // Cancelling before the null checks ensures a pending delay never shows the help line
            // after the tooltip has closed.
            cancellationTokenSource.Cancel();

            ToolTip toolTip = sender as ToolTip;
            if (toolTip == null)
            {
                return;
            }

            StackPanel ttc = toolTip.Content as StackPanel;
            if (ttc == null)
            {
                return;
            }

            ttc.Children[2].Visibility = Visibility.Collapsed;
            toolTip.Content = ttc;
        }
        #endregion
    }

    public class MultiplyConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Starts at 1 so non-double inputs are ignored; with no doubles the result is 1, e.g.
            // 0.5 and 200 give 100.
            double value = 1;
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] is double)
                    value *= (double)values[i];
            }
            return value;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("Not implemented");
        }
    }
}
