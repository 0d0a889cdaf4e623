using System.Windows.Controls;

namespace PnIDModeler.Views
{
    /// <summary>
    /// The modeler's dockable pane; the host sets its DataContext to the wizard.
    /// </summary>
    public partial class ESWMainPage : Page
    {
        public ESWMainPage()
        {
            InitializeComponent();
        }
    }
}
