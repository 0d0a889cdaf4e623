/*
 * Lets the user pick a line, filtering the list by tag through the shared SearchText and advancing
 * with the view model's NextScreenCommand. Unlike the drawing control, an empty search here
 * removes the filter and shows every line.
 */
using Autodesk.UI.Windows;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PnIDModeler.ViewModels;


namespace PnIDModeler
{
    /// <summary>
    /// Interaction logic for ESW_LineSelection.xaml
    /// </summary>
    public partial class ESW_LineSelection : UserControl
    {
        

        /// <summary>
        /// Any exception from InitializeComponent is caught and shown in a message box, so
        /// construction still completes, possibly with a partial visual tree.
        /// </summary>
        public ESW_LineSelection()
        {
            try
            {
                
                InitializeComponent();

                
            }
            catch
            {
                MessageBox.Show( "Something wrong here..." );
            }
        }




        protected void HandleDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var vm = ( LineSelectionViewModel )this.DataContext;
            vm.NextScreenCommand.Execute( null );


            // Raises Click on Button_Next after the command, so the button's own handlers also
            // run.
            Button_Next.RaiseEvent( new RoutedEventArgs( Button.ClickEvent ) );
        }

        private void SearchTextBox_Search(object sender, RoutedEventArgs e)
        {
            if ( string.IsNullOrEmpty( mSearchTextBox.Text ) )
            {
                Search( string.Empty );
                return;
            }

            Search( mSearchTextBox.Text );
        }

        /// <summary>
        /// The text is stored before the view model check, so the shared search text changes even
        /// when there is no DataContext.
        /// </summary>
        private void Search( string name )
        {
            SearchText.setSearchText( name );
            var vm = ( LineSelectionViewModel )this.DataContext;
            if ( vm == null ) return;

            var lineView = System.Windows.Data.CollectionViewSource.GetDefaultView( vm.LineCollection );
            if ( lineView != null )
            {
                if ( string.IsNullOrEmpty( name ) )
                {
                    // A null filter shows every line: for example, clearing the box after
                    // searching "P-101" restores the full list.
                    lineView.Filter = null;
                }
                else
                {
                    lineView.Filter = ( o ) =>
                    {
                        var lineInfo = ( LineInfoViewModel )o;
                        return SearchText.satisfySearch( lineInfo.LineTag );
                    };
                }
            }
        }
        /// <summary>
        /// Resets the line collection and the shared text when the DataContext changes, so an old
        /// filter is not carried into the new view model.
        /// </summary>
        private void ListView_LineList_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var vm = ( LineSelectionViewModel )this.DataContext;
            if ( vm == null ) return;

            vm.LineCollection = null;
            SearchText.clearSearchText();
            var lineView = System.Windows.Data.CollectionViewSource.GetDefaultView( vm.LineCollection );
            if ( lineView != null )
            {
                lineView.Filter = null;
            }
        }

        private void ListView_LineList_Loaded(object sender, RoutedEventArgs e)
        {
            ListView_LineList.ScrollIntoView( ListView_LineList.SelectedItem );
        }

        /// <summary>
        /// Taking focus on load lets keyboard input reach this control at once.
        /// </summary>
        private void LineSelectionViewLoaded( object sender, RoutedEventArgs e )
        {
            this.Focus();
        }
    }
}
