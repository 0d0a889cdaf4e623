/*
 * Code-behind for the modal dialog in which the user picks a section shape. The constructor puts a
 * ListViewControl, fed by a BrowserNodeGenerator, into mShapeControl, binds its search text to the
 * search box, and makes it the shape viewer's data context. Update passes the document and family
 * on to that list, and Search switches between the list and a no-results panel. OK, Cancel and
 * double-click close the window with DialogResult set for the caller; Escape closes it without
 * setting it.
 */
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.UI.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System;

namespace SectionProperties
{
    public partial class SectionPropertiesBrowser : ChildWindow
    {
        private string m_contextualHelpId = string.Empty;

        public SectionPropertiesBrowser(string contextualHelpId)
        {
            InitializeComponent();

            m_contextualHelpId = contextualHelpId;

            DataContext = this;

            ListViewControl listViewControl = new ListViewControl(new BrowserNodeGenerator());
            mShapeControl.Content = listViewControl;

            // Binding the list's SearchText to the search box's Text lets the list follow typing
            // directly, alongside the explicit Search handler.
            System.Windows.Data.Binding binding = new System.Windows.Data.Binding("Text");
            binding.Source = mSearchTextBox;
            listViewControl.SetBinding(ListViewControl.SearchTextProperty, binding);

            // The shape viewer resolves its bindings against the same list control instance.
            mShapeViewer.DataContext = mShapeControl.Content;

            // PreviewKeyDown lets the window see Escape before a focused child control handles the
            // key.
            PreviewKeyDown += new KeyEventHandler(HandleEsc);
        }
        private void HandleEsc(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        private void SearchTextBox_Search(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(mSearchTextBox.Text))
            {
                Search(String.Empty);
            }
            else
            {
                Search(mSearchTextBox.Text);
            }
        }

        /// <summary>
        /// The list is shown and the no-results panel hidden before searching, so each search
        /// starts from the list view; only a non-empty term can switch to the message.
        /// </summary>
        private void Search(string name)
        {
            if (mShapeControl.Content is ListViewControl)
            {
                ListViewControl listViewControl = mShapeControl.Content as ListViewControl;
                listViewControl.Visibility = Visibility.Visible;

                NoResultsControl noResultsControl = mNoResultsControl;
                if (noResultsControl != null)
                {
                    noResultsControl.Visibility = Visibility.Hidden;
                }

                listViewControl.OnSearch(name);

                if ((!String.IsNullOrEmpty(name)) && (null != noResultsControl))
                {
                    // The shared filter manager is read after OnSearch. When its name filter has
                    // let no node through, the list is hidden and the localized no-results text is
                    // shown.
                    if (!BrowserNodeFilterManager.Current.HasNodePassed)
                    {
                        listViewControl.Visibility = Visibility.Hidden;
                        noResultsControl.noResultsMsg.Text = Properties.Resources.StringNoResults;
                        noResultsControl.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        public void Update(Document doc, ElementId familyId)
        {
            if (mShapeControl.Content is ListViewControl)
            {
                (mShapeControl.Content as ListViewControl).Update(doc, familyId);
            }
        }

        private void OnOKClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// A double-click on the user control that holds the list accepts the dialog just as OK
        /// does.
        /// </summary>
        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            UserControl control = sender as UserControl;
            if (null != control)
            {
                if (control.Content is ListViewControl)
                {
                    DialogResult = true;
                    Close();
                }
            }
        }

        /// <summary>
        /// Opens contextual help for the id given to the constructor and returns true to report the
        /// request as handled.
        /// </summary>
        protected override bool OnContextHelp()
        {
            ContextualHelp help = new ContextualHelp(ContextualHelpType.ContextId, m_contextualHelpId);
            help.Launch();
            return true;
        }

    }
}
