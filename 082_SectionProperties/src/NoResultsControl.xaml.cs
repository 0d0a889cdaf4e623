using System.Windows.Controls;

namespace SectionProperties
{
    /// <summary>
    /// Takes the place of the shape list when a search matches no shape; the browser sets its message.
    /// </summary>
    public partial class NoResultsControl : UserControl
    {
        public NoResultsControl()
        {
            InitializeComponent();
        }
    }
}
