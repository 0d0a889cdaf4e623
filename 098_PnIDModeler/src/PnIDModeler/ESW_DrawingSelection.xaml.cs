/*
 * Lets the user pick a drawing, or a line found by search, and moves the modeler to the next
 * screen. Double-click handlers write the choice into the shared PnIdModelerContext and run the
 * view model's NextScreenCommand. Selection changes push the chosen drawing to the first
 * ViewerPanelViewModel page. Searching filters the default collection views of the line and
 * drawing collections through the static SearchText class. That class's text is shared with the
 * line selection control, so every filter reads whatever text was set last.
 */
using Autodesk.UI.Windows;
using PnIDModeler.Models;
using PnIDModeler.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UtilityPanel;

namespace PnIDModeler
{
    /// <summary>
    /// Interaction logic for ESW_DrawingSelection.xaml
    /// </summary>
    public partial class ESW_DrawingSelection : UserControl
    {
        public static System.Threading.CancellationTokenSource cancelThreadCancellation = new System.Threading.CancellationTokenSource();

        public ESW_DrawingSelection()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handles drawing items: it records the double-clicked item's DrawingInfoViewModel as the
        /// context's selected drawing before advancing, so the next screen sees the new choice.
        /// </summary>
        protected void HandleDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var context = PnIdModelerContext.getPnIdModelerContext();
            context.SelectedDrawing = ( sender as ListViewItem ).DataContext as DrawingInfoViewModel;

            var vm = ( DrawingSelectionViewModel )this.DataContext;
            vm.NextScreenCommand.Execute( null );

            // Raising Click on Button_Next after the command also runs any handlers attached to
            // that button, so advancing behaves as if Next had been pressed.
            Button_Next.RaiseEvent( new RoutedEventArgs( Button.ClickEvent ) );
        }

        /// <summary>
        /// Advances with whatever drawing the view model already has selected, without writing to
        /// the context.
        /// </summary>
        protected void Drawing_HandleDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var vm = ( DrawingSelectionViewModel )this.DataContext;

            vm.NextScreenCommand.Execute( null );
            // Marking the event handled stops the double click from routing further up the tree.
            e.Handled = true;
        }

        /// <summary>
        /// Opens a searched line in one step: it selects the line, reselects its drawing, switches
        /// to the viewer page and advances past line selection.
        /// </summary>
        protected void Line_HandleDoubleClick(object sender, MouseButtonEventArgs e)
        {
            PnIdModelerContext pnidModelerContext = PnIdModelerContext.getPnIdModelerContext();
            pnidModelerContext.SelectedLineInfo = ( sender as ListViewItem ).DataContext as LineInfoViewModel;

            // Re-select the Drawing
            var vm = ( DrawingSelectionViewModel )this.DataContext;
            // Takes the first drawing whose DrawingId matches the line's; if none matches, the
            // selected and displayed drawing stay as they were.
            foreach (DrawingInfoViewModel drwVw in vm.DrawingsList)
            {
                if (drwVw.DrawingId == pnidModelerContext.SelectedLineInfo.DrawingId)
                {
                    pnidModelerContext.SelectedDrawing = drwVw;
                    // Only the first ViewerPanelViewModel among the pages is updated, the same
                    // rule Selector_OnSelectionChanged uses.
                    foreach ( ModelingViewModel pageViewModel in ClientApp.ModelerViewModel.Pages )
                    {
                        ViewerPanelViewModel viewerPanel = pageViewModel as ViewerPanelViewModel;
                        if (viewerPanel != null)
                        {
                            viewerPanel.DisplayedDrawing = drwVw;
                            break;
                        }
                    }
                    break;
                }
            }

            // go to Viewer page
            ClientApp.ModelerViewModel.CurrentPage = ClientApp.ModelerViewModel.Pages[ 1 ];

            // Requires Pages[1] to be a ViewerPanelViewModel whose first panel is a
            // LineSelectionViewModel; the direct cast throws for another page type, and the
            // as-cast gives null for another panel type.
            var vm2 = ( ( ViewerPanelViewModel )ClientApp.ModelerViewModel.Pages[ 1 ] ).Panels[ 0 ] as LineSelectionViewModel;
            vm2.NextScreenCommand.Execute( null );
            e.Handled = true;
        }

        /// <summary>
        /// Swallows the preview wheel event and re-raises it as a MouseWheel event starting at the
        /// sender. The wheel then reaches the sender and its ancestors instead of an inner element
        /// that would scroll itself.
        /// </summary>
        private void SV_PreviewMouseWheel_handler(object sender, MouseWheelEventArgs e)
        {
            // The Handled check stops the handler from re-forwarding an event that another handler
            // already consumed.
            if ( !e.Handled )
            {
                e.Handled = true;
                // Copies device, timestamp and delta, so the re-raised event carries the same
                // scroll amount, for example 120 for one notch.
                var eventArg = new MouseWheelEventArgs( e.MouseDevice, e.Timestamp, e.Delta );
                eventArg.RoutedEvent = MouseWheelEvent;
                eventArg.Source = sender;
                var parent = ( Control )sender;
                parent.RaiseEvent( eventArg );
            }
        }

        /// <summary>
        /// Shows the view model's newly selected drawing in the first viewer panel page; nothing
        /// happens while there is no DataContext.
        /// </summary>
        private void Selector_OnSelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            var vm = ( DrawingSelectionViewModel )this.DataContext;
            if ( vm != null )
            {
                foreach ( ModelingViewModel pageViewModel in ClientApp.ModelerViewModel.Pages )
                {
                    ViewerPanelViewModel viewerPanel = pageViewModel as ViewerPanelViewModel;
                    if ( viewerPanel != null )
                    {
                        viewerPanel.DisplayedDrawing = vm.SelectedDrawing;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Picks the ListView for the current display mode; every ListViewType other than List maps
        /// to the thumbnail list.
        /// </summary>
        private ListView currentListView(DrawingSelectionViewModel vm)
        {
            if ( vm.ListViewType == DrawingSelectionViewModel.DrawListViewType.List )
            {
                // list view
                return ListView_DrawingsList_List;
            }
            else
            {
                // thumbnail view
                return ListView_DrawingsList_Thumbnail;
            }
        }

        /// <summary>
        /// Resets search state whenever a view model arrives: it clears the line results, the
        /// search box and the shared search text, so no filter from an earlier context carries
        /// over.
        /// </summary>
        private void ListView_DrawingList_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var vm = ( DrawingSelectionViewModel )this.DataContext;
            if ( vm == null ) return;

            vm.IsSearching = false;
            vm.LineCollection = null;
            mSearchTextBox.Text = "";
            SearchText.clearSearchText();
            var lineView = System.Windows.Data.CollectionViewSource.GetDefaultView( vm.LineCollection );
            if ( lineView != null )
            {
                lineView.Filter = ( o ) => { return false; };
            }
        }

        /// <summary>
        /// Brings the preselected drawing into view once the list has loaded, since an item far
        /// down the list would otherwise be off screen.
        /// </summary>
        private void ListView_DrawingsList_Loaded(object sender, RoutedEventArgs e)
        {
            var listView = sender as ListView;
            listView.ScrollIntoView( listView.SelectedItem );
        }


        /// <summary>
        /// An empty box ends search mode and stores the empty text without refiltering; any other
        /// text turns search mode on and filters both collections.
        /// </summary>
        private void SearchTextBox_Search(object sender, RoutedEventArgs e)
        {
            var vm = (DrawingSelectionViewModel)DataContext;
            if ( vm == null ) return;

            if ( string.IsNullOrEmpty( mSearchTextBox.Text ) )
            {
                vm.IsSearching = false;
                SearchText.setSearchText(mSearchTextBox.Text);
                return;
            }

            vm.IsSearching = true;
            Search( mSearchTextBox.Text );
        }

        /// <summary>
        /// Binds the results list to vm.LineCollection, then installs filters on the default views
        /// of the lines and drawings. The text is stored first because each filter reads it from
        /// SearchText whenever the filter is evaluated, not when it is installed.
        /// </summary>
        private void Search( string name )
        {
            var vm = ( DrawingSelectionViewModel )this.DataContext;
            if ( vm == null ) return;

            SearchText.setSearchText( name );

            Searched_ListView_LineList.ItemsSource = vm.LineCollection;
            var lineView = System.Windows.Data.CollectionViewSource.GetDefaultView( vm.LineCollection );
            if ( lineView != null )
            {
                // An empty name hides every item rather than showing all of them, so the results
                // stay empty until text is entered.
                if ( string.IsNullOrEmpty( name ) )
                {
                    lineView.Filter = ( o ) => { return false; };
                }
                else
                {
                    // Lines are matched on LineTag here, and drawings below on DrawingName, both
                    // through the same shared matcher.
                    lineView.Filter = ( o ) =>
                    {
                        var lineInfo = ( LineInfoViewModel )o;
                        return SearchText.satisfySearch( lineInfo.LineTag );
                    };
                }
            }

            var drawingView = System.Windows.Data.CollectionViewSource.GetDefaultView( vm.DrawingCollection );
            if ( drawingView != null )
            {
                if ( string.IsNullOrEmpty( name ) )
                {
                    drawingView.Filter = ( o ) => { return false; };
                }
                else
                {
                    drawingView.Filter = ( o ) =>
                    {
                        var drawingInfo = ( DrawingInfoViewModel )o;
                        return SearchText.satisfySearch( drawingInfo.DrawingName );
                    };
                }
            }
        }

        /// <summary>
        /// Switching ListViewType chooses which of the two ListViews currentListView returns.
        /// </summary>
        private void buton_listview_list_Click(object sender, RoutedEventArgs e)
        {
            var dsv = ( DrawingSelectionViewModel )this.DataContext;
            dsv.ListViewType = DrawingSelectionViewModel.DrawListViewType.List;
        }

        private void buton_listview_thumbnail_Click(object sender, RoutedEventArgs e)
        {
            var dsv = (DrawingSelectionViewModel)this.DataContext;
            dsv.ListViewType = DrawingSelectionViewModel.DrawListViewType.Thumbnail;
        }
    }
    /// <summary>
    /// Holds one process-wide search string used by both selection controls; the setter replaces
    /// it, and clearSearchText sets it to empty rather than null.
    /// </summary>
    public static class SearchText
    {
        private static string m_text;
        public static string getSearchText()
        {
            return m_text;
        }
        public static void setSearchText( string searchText )
        {
            m_text = searchText;
        }
        public static void clearSearchText()
        {
            m_text = "";
        }
        /// <summary>
        /// Wraps the single source string in a list for TypeMatcher.Match against the stored text;
        /// a null or whitespace source adds no field, so the matcher gets an empty list.
        /// </summary>
        public static bool satisfySearch( string source )
        {
            System.Collections.Generic.List<string> fieldsToUse = new System.Collections.Generic.List<string>();
            if ( !string.IsNullOrWhiteSpace( source ) )
            {
                fieldsToUse.Add( source );
            }
            return UIFrameworkServices.TypeMatcher.Match( fieldsToUse, m_text );
        }
    }
}
