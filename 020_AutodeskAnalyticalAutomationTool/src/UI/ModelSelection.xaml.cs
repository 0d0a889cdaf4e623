using System.Windows.Controls;
using Autodesk.AnalyticalAutomationTools.ViewModel;

namespace Autodesk.AnalyticalAutomationTools.UI
{
    /// <summary>
    /// Interaction logic for ModelSelection.xaml
    /// </summary>
    public partial class ModelSelection : UserControl
    {
        #region [Properties]

        /// <summary>
        /// Get the ViewModel for Analytical Quality Checks.
        /// </summary>
        public SelectionViewModel View { get; } = new SelectionViewModel();

        #endregion

        #region [Constructors]

        /// <summary>
        /// Constructor to initialize this page.
        /// </summary>
        public ModelSelection()
        {
            InitializeComponent();
            // Bound to View so the Run and Cancel commands set by the page are reached through
            // bindings.
            DataContext = View;
        }

        #endregion
    }
}
