/*
 * Code-behind for the object mapping view: the constructor builds the XAML content, and the
 * selection handler reads the data context as an ObjectMappingViewModel.
 */
using RevitModelingHost.ViewModels;
using System.Windows.Controls;

namespace RevitModelingHost.Views
{
    public partial class ObjectMappingUserControl : UserControl
    {
        public ObjectMappingUserControl()
        {
            InitializeComponent();
        }

        private void tbc_SelectionChanged(object sender, System.EventArgs e)
        {
            var oModel = DataContext as ObjectMappingViewModel;
        }
    }
}
