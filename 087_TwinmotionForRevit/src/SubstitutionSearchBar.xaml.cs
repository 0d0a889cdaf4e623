using System.Windows.Controls;

namespace TwinmotionForRevit
{
    /// <summary>
    /// Interaction logic for SubstitutionSearchBar.xaml
    /// </summary>
    public partial class SubstitutionSearchBar : UserControl
    {
        public SubstitutionSearchBar()
        {
            InitializeComponent();
        }
    }
}
